/*
 * Reports whether the OS considers any network connection available; it does not test whether a
 * server is reachable.
 */
using System.Net.NetworkInformation;

namespace NordeTec.common.interval
{
    public static class NetWorkStatus
    {
        /// <summary>
        /// 本机是否有可用的网络连接
        /// </summary>
        public static bool IsConnect => NetworkInterface.GetIsNetworkAvailable();
    }
}
