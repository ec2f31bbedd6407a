/*
 * A static cache shared by the whole process. It holds the current tenant, loaded lazily from the
 * local t_tenant_info table, and the logged-in employee, which is only set from outside.
 */
using NordeTec.employee.model;
using NordeTec.tenant.model;

namespace NordeTec.common.cache
{
    /// <summary>
    /// 当前租户和当前登录员工的缓存
    /// </summary>
    public static class TenantInfoCache
    {
        private static TenantInfo _tenantInfo;

        /// <summary>
        /// 未缓存时从 t_tenant_info 读取；没有租户信息时为 null
        /// </summary>
        public static TenantInfo TenantInfo
        {
            get
            {
                // Null is not cached, so while the table is empty every read queries it again.
                if (_tenantInfo == null)
                {
                    var list = SqliteHelper.Instance.Query<TenantInfo>("select * from t_tenant_info");
                    // Only the first row is used when there are several.
                    if (list.Count > 0) _tenantInfo = list[0];
                }
                return _tenantInfo;
            }
            set => _tenantInfo = value;
        }

        public static Employee Employee { get; set; }
    }
}
