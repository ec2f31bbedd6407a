using System.Security.Cryptography;

namespace NordeTec.login.model
{
    /// <summary>
    /// 登录需要上传的参数
    /// </summary>
    class TenantAuth
    {
        #region 属性
        /// <summary>
        /// 私有员工工号
        /// </summary>
        private string _mEmployeeCode;
        /// <summary>
        /// 私有员工登录密码
        /// </summary>
        private string _mEmployeePassword;
        /// <summary>
        /// 私有密码
        /// </summary>
        private string _mPassword;
        /// <summary>
        /// 登录用户名
        /// </summary>
        private string _username;
        /// <summary>
        /// 设备来源 
        ///1：WEB系统
		///2：安卓
		///3：苹果
        ///4：WEB单点
        /// </summary>
        private string _mDevice;
        /// <summary>
        /// 图形验证码
        /// </summary>
        private string _mCaptchaId;
        /// <summary>
        /// 图形验证码
        /// </summary>
        private string _mCaptcha;
        /// <summary>
        /// 手机号
        /// </summary>
        private string _mMobilePhone;
        /// <summary>
        /// 私有员工工号
        /// </summary>
        public string EmployeeCode { get => _mEmployeeCode; set => _mEmployeeCode = value; }
        /// <summary>
        /// 私有员工登录密码
        /// </summary>
        public string EmployeePassword { get => _mEmployeePassword; set => _mEmployeePassword = value; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get => _mPassword; set => _mPassword = value; }
        /// <summary>
        /// 登录用户名
        /// </summary>
        public string Username { get => _username; set => _username = value; }
        /// <summary>
        /// 设备来源
        /// </summary>
        public string Device { get => _mDevice; set => _mDevice = value; }
        /// <summary>
        /// 图形验证码
        /// </summary>
        public string CaptchaId { get => _mCaptchaId; set => _mCaptchaId = value; }
        /// <summary>
        /// 图形验证码
        /// </summary>
        public string Captcha { get => _mCaptcha; set => _mCaptcha = value; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string MobilePhone { get => _mMobilePhone; set => _mMobilePhone = value; }
        #endregion
    }
}
