namespace NordeTec.sz.model {
    /// <summary>
    /// 货主支出单请求体 (作废时为单据 Id 和作废原因)
    /// </summary>
    public class PostSupplierSz {
        public string Id { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// 添加批次的支出：批次、支出类型、金额、支付方式
        /// </summary>
        public string SupplyBatchId { get; set; }
        public string SzTypeId { get; set; }
        public decimal? PayMoney { get; set; }
        public string PayModes { get; set; }
    }
}
