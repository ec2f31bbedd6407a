using System.Collections.Generic;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 提交给服务端的货主单据：作废时为 Id (或 SupplyBalanceList) 和作废原因，平账时为货主、单据类型、支付方式和金额
    /// </summary>
    public class PostSupplyBalance
    {
        public string Id { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// 一次作废的多张单据 (只填 Id)
        /// </summary>
        public List<PostSupplyBalance> SupplyBalanceList { get; set; }
        public string SupplierId { get; set; }
        /// <summary>
        /// 单据类型 (DocumentTypeEnum 编码)
        /// </summary>
        public string DocumentType { get; set; }
        /// <summary>
        /// 支付方式，格式为 key1,key2
        /// </summary>
        public string PayModes { get; set; }
        public decimal? PayMoney { get; set; }
        /// <summary>
        /// 代销核算 (DXHS)：批次、核算方式 (1 按批次 2 按数量)、代销费、核算货款和每个商品的单位代销费
        /// </summary>
        public string SupplyBatchId { get; set; }
        public int? HsType { get; set; }
        public decimal? DxMoney { get; set; }
        public decimal? HsMoney { get; set; }
        public List<PostSupplyBalanceProduct> ProductList { get; set; }
    }
}
