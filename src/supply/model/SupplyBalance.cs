/*
 * Holds one supplier balance document from the server as a bindable list row, adding a row index
 * and display names derived from the raw codes. CopyFrom refreshes a row in place from newer data
 * and then raises a change for every property, so existing bindings update without replacing the
 * row. The payment-mode names and the document type name are computed on each read, so they follow
 * any change to PayModes or DocumentType.
 */
using System;
using System.Collections.Generic;
using NordeTec.common.annotation;
using NordeTec.common.byenum;
using NordeTec.common.model;
using NordeTec.common.utils;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 货主单据 (批次核算、下架、结算、预付、平账等，来自服务端)
    /// </summary>
    public class SupplyBalance : NotifyPropertyChangedModel
    {
        /// <summary>
        /// Backing field for Index, the only property here whose setter raises its own change
        /// notification.
        /// </summary>
        private long _index;

        public string Id { get; set; }
        /// <summary>
        /// 单据类型 (DocumentTypeEnum 编码，如 DXHS、DXXJ、GSJS)
        /// </summary>
        public string DocumentType { get; set; }
        public string BalanceCode { get; set; }
        public string SupplierId { get; set; }
        public string SupplierCode { get; set; }
        public string SupplierName { get; set; }
        public string SupplierMobilePhone { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string SupplyBatchId { get; set; }
        public string SupplyBatchCode { get; set; }
        /// <summary>
        /// 批次状态：2 已核算
        /// </summary>
        public int? SupplyBatchState { get; set; }
        public string CarNo { get; set; }
        /// <summary>
        /// 支付方式，格式为 key1,key2
        /// </summary>
        public string PayModes { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal? PayMoney { get; set; }
        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal? PayDiscountMoney { get; set; }
        /// <summary>
        /// 上架件数、重量
        /// </summary>
        public decimal? SupplyCount { get; set; }
        public decimal? SupplyWeight { get; set; }
        /// <summary>
        /// 销售件数、重量
        /// </summary>
        public decimal? SaleCount { get; set; }
        public decimal? SaleWeight { get; set; }
        /// <summary>
        /// 销售金额
        /// </summary>
        public decimal? PrimeMoney { get; set; }
        /// <summary>
        /// 货款金额
        /// </summary>
        public decimal? SaleMoney { get; set; }
        /// <summary>
        /// 代销费
        /// </summary>
        public decimal? DxMoney { get; set; }
        /// <summary>
        /// 费用支出
        /// </summary>
        public decimal? SzMoney { get; set; }
        /// <summary>
        /// 核算货款
        /// </summary>
        public decimal? HsMoney { get; set; }
        /// <summary>
        /// 应结货款、已结货款
        /// </summary>
        public decimal? QkMoney { get; set; }
        public decimal? QkPaidMoney { get; set; }
        public decimal? MinusMoney { get; set; }
        /// <summary>
        /// 单据前后的货款余额
        /// </summary>
        public decimal? BalanceBefore { get; set; }
        public decimal? BalanceAfter { get; set; }
        /// <summary>
        /// 核算方式：1 按批次收代销费 2 按单位收代销费
        /// </summary>
        public int? HsType { get; set; }
        /// <summary>
        /// 是否补单
        /// </summary>
        public bool IsBd { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// 状态：0 已作废
        /// </summary>
        public byte? State { get; set; }
        public DateTime? CreatedTime { get; set; }
        public long? CreatedTimestamp { get; set; }
        public DateTime? RecordedTime { get; set; }
        public string RejectedEmployeeName { get; set; }
        public DateTime? RejectedTime { get; set; }
        public string RejectedDescription { get; set; }
        public List<SupplyBalanceProduct> ProductList { get; set; }
        public List<SupplyBalanceSz> SzList { get; set; }

        /// <summary>
        /// 列表序号
        /// </summary>
        [IgnoreCopy]
        public long Index
        {
            get { return _index; }
            set
            {
                // Setting the index raises a notification, so a bound number column updates.
                _index = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string ZFFS
        {
            // The codes are split on commas and named together: PayModes "1,3" passes ["1","3"] to
            // PayModeEnum.NameOf, and blank PayModes gives null.
            get { return string.IsNullOrWhiteSpace(PayModes) ? null : PayModeEnum.NameOf(PayModes.Split(',')); }
        }

        /// <summary>
        /// 用服务端的最新数据更新列表中的这一行 (序号不变)
        /// </summary>
        public void CopyFrom(SupplyBalance supplyBalance)
        {
            // Index carries IgnoreCopy, so the row keeps its list number while the other fields
            // take the new values.
            BeanUtils.CopyProperties(supplyBalance, this);
            // An empty property name tells WPF bindings that every property changed, which also
            // refreshes the computed ones such as ZFFS and DocumentTypeName.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// 单据类型名称 (如 结算、平账)
        /// </summary>
        public string DocumentTypeName
        {
            // When FromCode finds no matching type, the null-conditional makes the name null
            // instead of throwing.
            get { return DocumentTypeEnum.FromCode(DocumentType)?.Name; }
        }
    }
}
