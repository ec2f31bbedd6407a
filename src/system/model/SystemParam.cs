/*
 * Maps a key and value row of t_system_param and gives static access to parameters. Get and Set go
 * through ParamCacheUtils with the system param table. GetUrl reads the service address from
 * config.xml in the program folder once and keeps it for the rest of the process.
 */
using System;
using System.Xml.Linq;
using NordeTec.app;
using NordeTec.common.annotation;
using NordeTec.common.cache;

namespace NordeTec.system.model
{
    /// <summary>
    /// 系统参数 (t_system_param)
    /// </summary>
    [ByTable(Table = "t_system_param")]
    public class SystemParam
    {
        /// <summary>
        /// Null until the first GetUrl; afterwards it holds the value read, possibly "".
        /// </summary>
        private static string _url;

        public SystemParam()
        {
        }

        public SystemParam(string key, string value)
        {
            Key = key;
            Value = value;
        }

        [ByTable(Column = "key", PrimaryKey = true)]
        public string Key { get; set; }

        [ByTable(Column = "value")]
        public string Value { get; set; }

        public static string Get(string key)
        {
            return ParamCacheUtils.Get(key, ParamCacheUtils.SystemParamTable);
        }

        public static void Set(string key, string value)
        {
            ParamCacheUtils.Set(key, value, ParamCacheUtils.SystemParamTable);
        }

        /// <summary>
        /// 后台服务地址 (不含 /api)，取自程序目录下 config.xml 的 url
        /// </summary>
        public static string GetUrl()
        {
            // Any non-null value, even "", is returned without reading config.xml again.
            if (_url != null) return _url;
            var url = "";
            try
            {
                var configDocument = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "config.xml");
                var u = configDocument.Root?.Element("url");
                // Surrounding spaces and trailing slashes are removed, so " x// " becomes "x". A
                // missing url element leaves "".
                if (u != null) url = u.Value.Trim().TrimEnd('/');
            }
            catch (Exception exception)
            {
                // A failed load is only logged; "" is cached, so later calls return it without
                // retrying.
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
            _url = url;
            return _url;
        }
    }
}
