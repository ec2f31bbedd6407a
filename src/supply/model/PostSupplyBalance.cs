using System.Collections.Generic;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 提交的货主单据：代销核算 (DXHS)，或作废 (Id、Description)
    /// </summary>
    public class PostSupplyBalance
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string DocumentType { get; set; }
        public string SupplyBatchId { get; set; }
        /// <summary>
        /// 核算方式：1 按批次 2 按数量
        /// </summary>
        public int? HsType { get; set; }
        public decimal? DxMoney { get; set; }
        public decimal? HsMoney { get; set; }
        public List<PostSupplyBalanceProduct> ProductList { get; set; }
    }
}
