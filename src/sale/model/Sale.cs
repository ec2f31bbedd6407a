using System;
using System.Collections.Generic;
using System.Linq;
using NordeTec.common.byenum;
using NordeTec.pay.model;

namespace NordeTec.sale.model
{
    /// <summary>
    /// 销售类单据 (销售、退货、结算、充值、退款、历史欠款等，来自服务端)
    /// </summary>
    public class Sale
    {
        public string Id { get; set; }
        /// <summary>
        /// 单据类型 (DocumentTypeEnum 编码，如 XS、XT、HYQK)
        /// </summary>
        public string DocumentType { get; set; }
        public string SaleCode { get; set; }
        public string VipId { get; set; }
        /// <summary>
        /// 客户编码：0000 为散客
        /// </summary>
        public string VipCode { get; set; }
        public string VipName { get; set; }
        public string VipMobilePhone { get; set; }
        /// <summary>
        /// 货主名 (只有一个货主时)
        /// </summary>
        public string SupplierName { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        /// <summary>
        /// 商品金额
        /// </summary>
        public decimal? SaleMoney { get; set; }
        /// <summary>
        /// 货主抹零
        /// </summary>
        public decimal? PreYhMoney { get; set; }
        /// <summary>
        /// 实际金额
        /// </summary>
        public decimal? RealMoney { get; set; }
        /// <summary>
        /// 收款金额
        /// </summary>
        public decimal? ReceivedMoney { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// 状态：0 已作废
        /// </summary>
        public byte? State { get; set; }
        public DateTime? CreatedTime { get; set; }
        /// <summary>
        /// 录入时间 (补单时早于创建时间)
        /// </summary>
        public DateTime? RecordedTime { get; set; }
        public string RejectedEmployeeName { get; set; }
        public DateTime? RejectedTime { get; set; }
        public string RejectedDescription { get; set; }
        public List<SaleProduct> ProductList { get; set; }
        public List<Pay> PayList { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string ZFFS
        {
            get { return PayList == null ? null : PayModeEnum.NameOf(PayList.Select(p => p.PayMode)); }
        }

        /// <summary>
        /// 补单：1
        /// </summary>
        public byte? Bd { get; set; }

        /// <summary>
        /// 单据类型名称 (未知编码时为编码本身)
        /// </summary>
        public string DocumentTypeName
        {
            get
            {
                var type = DocumentTypeEnum.FromCode(DocumentType);
                return type == null ? DocumentType : type.Name;
            }
        }
    }
}
