using NordeTec.common.annotation;
using NordeTec.common.cache;

namespace NordeTec.tenant.model
{
    /// <summary>
    /// 租户参数 (t_tenant_config)
    /// </summary>
    [ByTable(Table = "t_tenant_config")]
    public class TenantConfig
    {
        [ByTable(Column = "key", PrimaryKey = true)]
        public string Key { get; set; }

        [ByTable(Column = "value")]
        public string Value { get; set; }

        public static string Get(string key)
        {
            return ParamCacheUtils.Get(key, ParamCacheUtils.TenantConfigTable);
        }

        public static void Set(string key, string value)
        {
            ParamCacheUtils.Set(key, value, ParamCacheUtils.TenantConfigTable);
        }

        /// <summary>
        /// 是否允许员工登录 (否则只有管理员 0000 可以登录)
        /// </summary>
        public static bool AllowEmployeeLogin()
        {
            return Get("ALLOW_EMPLOYEE_LOGIN") == "1";
        }
    }
}
