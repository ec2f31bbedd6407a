namespace NordeTec.login.model
{
    /// <summary>
    /// 返回的用户登录信息
    /// </summary>
    public class ClientLoginInfo
    {
        #region 属性
        /// <summary>
        /// 过期
        /// </summary>
        public const int Expired = 2; //过期
        /// <summary>
        /// 未登陆，或者没登陆
        /// </summary>
        public const int NotLogin = 3; //未登陆，或者没登陆

        /// <summary>
        /// 已登录
        /// </summary>
        public const int LoginOk = 1; //已登录

        /// <summary>
        /// 账号被占用
        /// </summary>
        public const int AccountClear = 9;//账号被占用
        /// <summary>
        /// 登录账号
        /// </summary>
        private string _mUsername;
        /// <summary>
        /// 员工号
        /// </summary>
        private string _mEmployeeId;
        /// <summary>
        /// 租户代码
        /// </summary>
        private string _mTp;
        /// <summary>
        /// 设备mac码
        /// </summary>
        private string _mDeviceCode;
        /// <summary>
        /// 微信生成的openId
        /// </summary>
        private string _mOpenId;
        /// <summary>
        /// 设备来源 
		/// 1：WEB系统
		/// 2：安卓
		/// 3：苹果
		/// 4：WEB单点
        /// </summary>
        private string _mDevice;
        /// <summary>
        /// token
        /// </summary>
        string _mToken;
        /// <summary>
        /// 票据
        /// </summary>
        private string _mTicket;
        /// <summary>
        /// 头像
        /// </summary>
        private string _mImageBase64;
        /// <summary>
        /// 登录状态
        /// </summary>
        private int? _mLoginState;
        /// <summary>
        /// 登录时间
        /// </summary>
        private string _mLoginTime;
        /// <summary>
        /// 权限
        /// </summary>
	    private string _mPermission;

        /// <summary>
        ///登录 账号
        /// </summary>
        public string Username { get => _mUsername; set => _mUsername = value; }
        /// <summary>
        /// 员工号
        /// </summary>
        public string EmployeeId { get => _mEmployeeId; set => _mEmployeeId = value; }
        /// <summary>
        /// 租户代码
        /// </summary>
        public string Tp { get => _mTp; set => _mTp = value; }
        /// <summary>
        /// 设备mac码
        /// </summary>
        public string DeviceCode { get => _mDeviceCode; set => _mDeviceCode = value; }
        /// <summary>
        ///微信生成的openId
        /// </summary>
        public string OpenId { get => _mOpenId; set => _mOpenId = value; }
        /// <summary>
        /// 设备来源 
		/// 1：WEB系统
		/// 2：安卓
		/// 3：苹果
		/// 4：WEB单点
        /// </summary>
        public string Device { get => _mDevice; set => _mDevice = value; }
        /// <summary>
        /// 软件退出是必须消除token.Token:异地系统登录时间不等于本地记录时间，强制退出本地软件，disposeing里面将清除
        /// </summary>
        public string Token { get => _mToken; set => _mToken = value; }
        /// <summary>
        /// token 无值：打开软件已登录才退出、退出；
		/// 有值：打开软件 未登录自动退出 、 异地登录退出
        /// </summary>
        public string Ticket { get => _mTicket; set => _mTicket = value; }
        /// <summary>
        /// 头像
        /// </summary>
        public string ImageBase64 { get => _mImageBase64; set => _mImageBase64 = value; }
        /// <summary>
        /// 登录状态
        /// </summary>
        public int? LoginState { get => _mLoginState; set => _mLoginState = value; }
        /// <summary>
        /// 登录时间
        /// </summary>
        public string LoginTime { get => _mLoginTime; set => _mLoginTime = value; }
        /// <summary>
        /// 权限
        /// </summary>
        public string Permission { get => _mPermission; set => _mPermission = value; }
        #endregion
    }
}
