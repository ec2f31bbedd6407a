/*
 * Binds the login screen's four mode flags and keeps them mutually exclusive. Every mode setter
 * goes through SetMode, which notifies all four flags and the derived IsTenantLogin. Setting a
 * flag to false clears only that flag, so all four can be false at once.
 */
using NordeTec.common.model;

namespace NordeTec.login.model
{
    /// <summary>
    /// 登录窗口的登录方式：扫码、验证码、账号密码、员工密码，同时只有一种为 true
    /// </summary>
    public class LoginModel : NotifyPropertyChangedModel
    {
        private bool _isQrLogin;
        private bool _isCaptchaLogin;
        private bool _isUsernameLogin;
        private bool _isEmployeeLogin;
        private bool _isTryAccountNotFilled = true;

        public bool IsQrLogin
        {
            get => _isQrLogin;
            set => SetMode(value, ref _isQrLogin);
        }

        public bool IsCaptchaLogin
        {
            get => _isCaptchaLogin;
            set => SetMode(value, ref _isCaptchaLogin);
        }

        public bool IsUsernameLogin
        {
            get => _isUsernameLogin;
            set => SetMode(value, ref _isUsernameLogin);
        }

        public bool IsEmployeeLogin
        {
            get => _isEmployeeLogin;
            set => SetMode(value, ref _isEmployeeLogin);
        }

        /// <summary>
        /// 租户登录 (验证码或账号密码)
        /// </summary>
        public bool IsTenantLogin => _isCaptchaLogin || _isUsernameLogin;

        /// <summary>
        /// 未填入试用账号
        /// </summary>
        public bool IsTryAccountNotFilled
        {
            get => _isTryAccountNotFilled;
            set
            {
                _isTryAccountNotFilled = value;
                OnPropertyChanged("IsTryAccountNotFilled");
            }
        }

        private void SetMode(bool value, ref bool mode)
        {
            if (value)
            {
                // Clears all four fields before storing a true value. Example: setting
                // IsUsernameLogin while IsQrLogin is true leaves only IsUsernameLogin true, and
                // IsTenantLogin becomes true.
                _isQrLogin = _isCaptchaLogin = _isUsernameLogin = _isEmployeeLogin = false;
            }
            mode = value;
            OnPropertyChanged("IsQrLogin");
            OnPropertyChanged("IsCaptchaLogin");
            OnPropertyChanged("IsUsernameLogin");
            OnPropertyChanged("IsEmployeeLogin");
            // IsTenantLogin has no setter and is computed from two of the fields, so its notice
            // must be raised here.
            OnPropertyChanged("IsTenantLogin");
        }
    }
}
