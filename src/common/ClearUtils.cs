/*
 * Tears down the current account session. It stops the sync interval, disconnects push messaging,
 * drops the HTTP token, wipes local SQLite data and cached parameters, and clears the cached
 * tenant and employee. It then records this machine's MAC address again.
 */
using NordeTec.app;
using NordeTec.common.cache;
using NordeTec.sale.window;
using NordeTec.sync.service;

namespace NordeTec.common
{
    /// <summary>
    /// 账户清空：停止同步和推送，清除会话和本地数据
    /// </summary>
    public static class ClearUtils
    {
        /// <summary>
        /// 登录窗口是否打开
        /// </summary>
        public static bool IsLoginWindowOn { get; set; }

        /// <summary>
        /// 主窗口 (收银) 是否打开
        /// </summary>
        public static bool IsSaleWindowOn => SaleWindow.Current != null;

        public static void StopAll()
        {
            SyncService.CloseInterval();
            ByMqttClient.Disconnect();
            ByHttpClient.RemoveToken();
            SqliteHelper.Instance.DropAllData();
            ParamCacheUtils.Clear();
            // Setting this to null makes the next TenantInfo read query t_tenant_info again.
            TenantInfoCache.TenantInfo = null;
            TenantInfoCache.Employee = null;
            // 本机 mac 不属于账户数据，清空后重新记录
            App.ValidateMacAddressAndReturn();
        }
    }
}
