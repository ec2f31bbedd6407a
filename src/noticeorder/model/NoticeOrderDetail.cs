/*
 * Maps one line of a notice order to t_notice_order_detail, linked to its order through OrderId.
 * Index, ShowSupplierName, PrintShowSupplierName and ProductPriceAsString carry no column
 * attribute and exist only for display and printing.
 */
using NordeTec.common.annotation;
using NordeTec.common.utils;

namespace NordeTec.noticeorder.model
{
    /// <summary>
    /// 通知单商品
    /// </summary>
    [ByTable(Table = "t_notice_order_detail")]
    public class NoticeOrderDetail
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        [ByTable(Column = "px")]
        public int? Px { get; set; }
        [ByTable(Column = "order_id")]
        public string OrderId { get; set; }
        [ByTable(Column = "product_count")]
        public decimal? ProductCount { get; set; }
        [ByTable(Column = "product_price")]
        public decimal? ProductPrice { get; set; }
        /// <summary>
        /// 销售方式：1 称重 2 按件
        /// </summary>
        [ByTable(Column = "product_sale_mode")]
        public int? ProductSaleMode { get; set; }
        [ByTable(Column = "product_name")]
        public string ProductName { get; set; }
        [ByTable(Column = "supplier_name")]
        public string SupplierName { get; set; }
        [ByTable(Column = "supply_batch_code")]
        public string SupplyBatchCode { get; set; }

        // 以下为显示用
        /// <summary>
        /// 序号，如 “1、”
        /// </summary>
        public string Index { get; set; }
        /// <summary>
        /// 是否显示货主名（同一货主的第一行）
        /// </summary>
        public bool ShowSupplierName { get; set; }
        /// <summary>
        /// 打印时是否显示货主名（货主或批次变化的第一行）
        /// </summary>
        public bool PrintShowSupplierName { get; set; }
        /// <summary>
        /// 单价（显示用）
        /// </summary>
        public string ProductPriceAsString
        {
            // Always shows exactly two decimals. A null price shows as "0.00", and 12.5 shows as
            // "12.50".
            get { return MathCalculateUtil.RoundAsStringWithDecimalExactly(ProductPrice.GetValueOrDefault(), 2); }
        }
    }
}
