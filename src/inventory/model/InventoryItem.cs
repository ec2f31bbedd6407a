using NordeTec.tenant.model;

namespace NordeTec.inventory.model
{
    /// <summary>
    /// 盘点单商品
    /// </summary>
    public class InventoryItem
    {
        public string ProductName { get; set; }
        public string SupplyBatchCode { get; set; }
        /// <summary>
        /// 上架方式：1 称重 2 按件
        /// </summary>
        public int? SupplyMode { get; set; }
        /// <summary>
        /// 盘点前、盘点后
        /// </summary>
        public decimal? InventoryBefore { get; set; }
        public decimal? InventoryAfter { get; set; }
        /// <summary>
        /// 盘点正负差
        /// </summary>
        public decimal? ChangedCount { get; set; }
        /// <summary>
        /// 正负金额
        /// </summary>
        public decimal? InventoryMoney { get; set; }

        /// <summary>
        /// 单位：按件为 件，称重为商户的称重单位
        /// </summary>
        public string Unit
        {
            get { return SupplyMode == 2 ? "件" : SupplyMode == 1 ? TenantConfig.GetProductWeightUnit() : null; }
        }
    }
}
