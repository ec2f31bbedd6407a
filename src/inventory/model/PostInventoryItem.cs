namespace NordeTec.inventory.model
{
    /// <summary>
    /// 盘点提交商品
    /// </summary>
    public class PostInventoryItem
    {
        /// <summary>
        /// 商品id
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// 盘点后数量：称重上架为重量，否则为件数
        /// </summary>
        public decimal? InventoryAfter { get; set; }
    }
}
