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
    }
}
