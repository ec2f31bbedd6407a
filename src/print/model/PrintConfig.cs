using NordeTec.common.cache;

namespace NordeTec.print.model
{
    /// <summary>
    /// 打印设置 (t_print_config)
    /// </summary>
    public static class PrintConfig
    {
        public static string Get(string key)
        {
            return ParamCacheUtils.Get(key, ParamCacheUtils.PrintConfigTable);
        }

        public static void Set(string key, string value)
        {
            ParamCacheUtils.Set(key, value, ParamCacheUtils.PrintConfigTable);
        }

        /// <summary>
        /// 打印项 (如 print_tenant_address 商户地址) 是否打印：值为 "1" 时打印，未设置时不打印
        /// </summary>
        public static bool IsPrintItem(string key)
        {
            return Get(key) == "1";
        }

        /// <summary>
        /// 功能 (如 print_gd 挂单) 完成后是否自动打印：值为 "1" 时打印，未设置时不打印
        /// </summary>
        public static bool IsPrintFunc(string key)
        {
            return Get(key) == "1";
        }
    }
}
