/*
 * Describes one product line of a sale and can derive its amount from quantity and price when it
 * has none. SaleMode decides whether weight or count is the quantity.
 */
using NordeTec.common.utils;

namespace NordeTec.sale.model
{
    /// <summary>
    /// 销售单商品
    /// </summary>
    public class SaleProduct
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductCode { get; set; }
        public string ProductSpec { get; set; }
        public string ProductPackageName { get; set; }
        public string SupplierId { get; set; }
        public string SupplierName { get; set; }
        public string SupplyBatchId { get; set; }
        public string SupplyBatchCode { get; set; }
        public string SupplyCarNo { get; set; }
        /// <summary>
        /// 批次状态：2 已核算
        /// </summary>
        public int? SupplyBatchState { get; set; }
        /// <summary>
        /// 上架方式：1 称重 2 按件
        /// </summary>
        public int? SupplyMode { get; set; }
        /// <summary>
        /// 销售方式：1 称重 2 按件
        /// </summary>
        public int? SaleMode { get; set; }
        public decimal? ProductCount { get; set; }
        public decimal? ProductWeight { get; set; }
        public decimal? ProductPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? SaleMoney { get; set; }
        /// <summary>
        /// 货主抹零
        /// </summary>
        public decimal? PreYhMoney { get; set; }
        /// <summary>
        /// 实际金额
        /// </summary>
        public decimal? RealMoney { get; set; }

        /// <summary>
        /// 单品优惠后价格
        /// </summary>
        public decimal? PriceAfterSingleDiscount
        {
            // Returns ProductPrice unchanged; no discount is applied here.
            get { return this.ProductPrice; }
        }

        /// <summary>
        /// 按销售方式计算金额：称重为 重量×单价，否则 件数×单价，保留两位
        /// </summary>
        public void CalculateSaleMoney()
        {
            // SaleMode 1 uses weight; 2, any other value or null uses count. A missing quantity or
            // price counts as 0. Example: weight 1.5 at 8.8 gives 13.2, and count 3 at 12.5 gives
            // 37.5.
            decimal quantity = SaleMode == 1 ? ProductWeight.GetValueOrDefault() : ProductCount.GetValueOrDefault();
            SaleMoney = MathCalculateUtil.Round(quantity * ProductPrice.GetValueOrDefault(), 2);
        }
    }
}
