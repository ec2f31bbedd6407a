namespace NordeTec.sz.model {
    /// <summary>
    /// 提交的货主支出：批次的支出 (类型、金额、支付方式)，或作废 (Id、Description)
    /// </summary>
    public class PostSupplierSz {
        public string Id { get; set; }
        public string Description { get; set; }
        public string SupplyBatchId { get; set; }
        public string SzTypeId { get; set; }
        public decimal? PayMoney { get; set; }
        public string PayModes { get; set; }
    }
}
