/*
 * Holds one stock-count order as the server returns it, with its supplier, employee, gain or loss
 * amount, remark, time and counted lines; InventoryWindow receives it after submitting and passes
 * it to printing.
 */
using System;
using System.Collections.Generic;

namespace NordeTec.inventory.model
{
    /// <summary>
    /// 盘点单 (来自服务端)
    /// </summary>
    public class Inventory
    {
        public string InventoryCode { get; set; }
        public string SupplierName { get; set; }
        public string SupplierMobilePhone { get; set; }
        public string EmployeeName { get; set; }
        /// <summary>
        /// 盈亏金额
        /// </summary>
        public decimal? InventoryMoney { get; set; }
        public string Description { get; set; }
        public DateTime? CreatedTime { get; set; }
        public List<InventoryItem> ProductList { get; set; }
    }
}
