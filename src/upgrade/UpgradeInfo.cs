namespace NordeTec.upgrade
{
    /// <summary>
    /// 版本信息：低于 Muv 必须升级，低于 VersionCode 可以升级
    /// </summary>
    public class UpgradeInfo
    {
        /// <summary>
        /// 最低可用版本
        /// </summary>
        public int Muv { get; set; }

        /// <summary>
        /// 最新版本
        /// </summary>
        public int VersionCode { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string AppPath { get; set; }
    }
}
