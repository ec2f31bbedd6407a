/*
 * Carries a supply document with its supplier, batch code and product lines, sent to the server on
 * submit and edit.
 */
using System.Collections.Generic;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 上架单：货主和逐个商品的上架行 (提交和修改时发送，修改前从服务端读取)
    /// </summary>
    public class Supply
    {
        public string Id { get; set; }
        public string SupplierId { get; set; }
        public string SupplyBatchCode { get; set; }
        public List<SupplyItem> ProductList { get; set; }
    }
}
