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
        /// 功能打印开关 ("1" 打印，"0" 或未设置不打印)
        /// </summary>
        public static bool IsPrintFunc(string key)
        {
            return Get(key) == "1";
        }
    }
}
