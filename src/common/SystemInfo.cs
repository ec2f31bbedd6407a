/*
 * Lists the machine's network adapters' MAC addresses, one entry per non-loopback interface.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace NordeTec.common
{
    public static class SystemInfo
    {
        /// <summary>
        /// 本机网卡的 mac 地址 (不含回环网卡)，形如 00-11-22-33-44-55
        /// </summary>
        public static List<string> GetMacByNetworkInterface()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                .Where(b => b.Length > 0)
                .Select(b => string.Join("-", b.Select(x => x.ToString("X2"))))
                .ToList();
        }
    }
}
