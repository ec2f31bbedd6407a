/*
 * Maps a supplier record onto the local t_supplier table. Properties with a column attribute are
 * stored, while DelFlag and TimeAccountBalance have none and live only in memory.
 */
using System;
using NordeTec.common.annotation;
using NordeTec.common.model;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 供应商（货主）
    /// </summary>
    [ByTable(Table = "t_supplier")]
    public class Supplier : EnableEntityBaseModel
    {
        /// <summary>
        /// SupplierService.DeleteById and SelectAccountBalance look suppliers up by this key.
        /// </summary>
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        /// <summary>
        /// SupplierService.SelectAll orders enabled suppliers by this value, ascending.
        /// </summary>
        [ByTable(Column = "px")]
        public int? Px { get; set; }
        [ByTable(Column = "supplier_code")]
        public string SupplierCode { get; set; }
        [ByTable(Column = "supplier_name")]
        public string SupplierName { get; set; }
        [ByTable(Column = "pinyin")]
        public string Pinyin { get; set; }
        [ByTable(Column = "mobile_phone")]
        public string MobilePhone { get; set; }
        /// <summary>
        /// SupplierService.SelectAccountBalance reads this column and returns 0 when no row matches
        /// the id.
        /// </summary>
        [ByTable(Column = "account_balance")]
        public decimal? AccountBalance { get; set; }
        [ByTable(Column = "tag")]
        public string Tag { get; set; }
        [ByTable(Column = "wechat")]
        public string Wechat { get; set; }
        [ByTable(Column = "qq")]
        public string Qq { get; set; }
        [ByTable(Column = "address")]
        public string Address { get; set; }
        [ByTable(Column = "email")]
        public string Email { get; set; }
        [ByTable(Column = "telephone")]
        public string Telephone { get; set; }
        /// <summary>
        /// Together with the balance-clear fields below, this is stored as read from the table,
        /// with no logic in this class.
        /// </summary>
        [ByTable(Column = "last_supplied_time")]
        public DateTime? LastSuppliedTime { get; set; }
        [ByTable(Column = "last_balance_clear_time")]
        public DateTime? LastBalanceClearTime { get; set; }
        [ByTable(Column = "did_balance_clear")]
        public byte? DidBalanceClear { get; set; }
        [ByTable(Column = "total_supplied_times")]
        public int? TotalSuppliedTimes { get; set; }

        /// <summary>
        /// 1 表示服务端已删除
        /// </summary>
        public byte? DelFlag { get; set; }

        /// <summary>
        /// 对账时段内的货款 (对账单用，不保存在本地)
        /// </summary>
        public decimal? TimeAccountBalance { get; set; }
    }
}
