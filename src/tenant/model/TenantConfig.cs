/*
 * Reads and writes tenant settings as key and value strings through ParamCacheUtils, always naming
 * the tenant-config table, and turns some keys into typed answers for the rest of the app. The
 * flag getters are true only when the stored string is exactly "1", so any other value reads as
 * off. The two weight-unit getters read the same key, one as the raw code and one as a display
 * name.
 */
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
        /// <summary>
        /// Primary key of t_tenant_config: one row per setting name.
        /// </summary>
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

        /// <summary>
        /// 进货批次排序：ASC 或 DESC
        /// </summary>
        public static string GetBatchSort()
        {
            // The stored string is passed through unchecked, so nothing here limits it to ASC or
            // DESC.
            return Get("BATCH_SORT");
        }

        /// <summary>
        /// 称重单位：PRODUCT_WEIGHT_UNIT 为 "1" 时是 斤，否则是 公斤
        /// </summary>
        public static string GetProductWeightUnit()
        {
            // Example: "1" gives 斤, while "0", "2" or any other value gives 公斤.
            return Get("PRODUCT_WEIGHT_UNIT") == "1" ? "斤" : "公斤";
        }

        /// <summary>
        /// 称重单位编码："1" 为 斤
        /// </summary>
        public static string GetProductWeightUnitCode()
        {
            return Get("PRODUCT_WEIGHT_UNIT");
        }

        /// <summary>
        /// 销售时是否允许自由改价 (否则售价不能高于商品售价)
        /// </summary>
        public static bool AllowSaleFreePrice()
        {
            return Get("ALLOW_SALE_FREE_PRICE") == "1";
        }

        /// <summary>
        /// 是否允许货主抹零 (预优惠)
        /// </summary>
        public static bool AllowSupplyPreYh()
        {
            return Get("ALLOW_PRE_YH") == "1";
        }

        /// <summary>
        /// 库存不足时是否提示
        /// </summary>
        public static bool IsNegativePrompt()
        {
            return Get("NEGATIVE_PROMPT") == "1";
        }
    }
}
