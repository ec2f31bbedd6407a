namespace NordeTec.login.model
{
    /// <summary>
    /// 租户/员工登录返回的信息
    /// </summary>
    public class TenantLoginRes
    {
        public string OpenId { get; set; }

        public string DeviceCode { get; set; }

        /// <summary>
        /// 登录时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string LoginTime { get; set; }

        /// <summary>
        /// 员工权限，逗号分隔
        /// </summary>
        public string Permission { get; set; }
    }
}
