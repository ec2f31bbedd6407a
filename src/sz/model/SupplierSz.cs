/*
 * Holds one supplier expense document as received from the server for listing and display. It adds
 * two computed strings for display: the names of its pay modes, and the absolute paid amount with
 * two decimals.
 */
using System;
using NordeTec.common.byenum;
using NordeTec.common.utils;

namespace NordeTec.sz.model {
    /// <summary>
    /// 货主支出单（供应支出表头，不保存在本地）
    /// </summary>
    public class SupplierSz {
        public string Id { get; set; }
        /// <summary>
        /// 单据类型 (打印时为 ZC)
        /// </summary>
        public string DocumentType { get; set; }
        public string SzCode { get; set; }
        public string SzTypeId { get; set; }
        public string SzTypeName { get; set; }
        public string SupplierName { get; set; }
        public string SupplyBatchCode { get; set; }
        public string CarNo { get; set; }
        /// <summary>
        /// 批次状态：2 已核算
        /// </summary>
        public int? BatchState { get; set; }
        public string EmployeeName { get; set; }
        /// <summary>
        /// 支付方式，格式为 key1,key2
        /// </summary>
        public string PayModes { get; set; }
        public decimal? PayMoney { get; set; }
        /// <summary>
        /// 是否补单
        /// </summary>
        public bool IsBd { get; set; }
        public string Description { get; set; }
        public DateTime? CreatedTime { get; set; }
        public DateTime? RecordedTime { get; set; }
        public string RejectedEmployeeName { get; set; }
        public DateTime? RejectedTime { get; set; }
        public string RejectedDescription { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string ZFFS {
            // Whitespace or empty gives null. Otherwise the comma-separated keys are split and
            // passed to PayModeEnum.NameOf.
            get { return string.IsNullOrWhiteSpace(PayModes) ? null : PayModeEnum.NameOf(PayModes.Split(',')); }
        }

        /// <summary>
        /// 实付金额 (绝对值，两位小数)
        /// </summary>
        public string ActualPaidMoneyAsString {
            // A null amount shows as "0.00". A negative amount loses its sign, so -12.5 shows as
            // "12.50".
            get { return Math.Abs(PayMoney.GetValueOrDefault()).RoundAsStringWithDecimalExactly(2); }
        }
    }
}
