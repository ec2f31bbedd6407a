/*
 * String keys naming each kind of record that sync handles, from employees, products and VIPs to
 * tenant settings and notice orders.
 */
namespace NordeTec.sync.service
{
    public static class SyncConstants
    {
        /// <summary>
        /// As const fields, these values are compiled into every assembly that references them, so
        /// changing one needs those rebuilt.
        /// </summary>
        public const string Employee = "employee";
        public const string SupplyBatch = "supplybatch";
        public const string Product = "product";
        public const string ProductPackage = "productpackage";
        public const string ProductTemplate = "producttemplate";
        public const string Vip = "vip";
        public const string Supplier = "supplier";
        public const string TenantInfo = "tenantinfo";
        public const string SystemParam = "systemparam";
        public const string SzType = "sztype";
        public const string TenantConfig = "tenantconfig";
        public const string NoticeOrder = "noticeorder";
    }
}
