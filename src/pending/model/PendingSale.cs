/*
 * Holds a pending sale header mapped by the ByTable attribute to t_pending_sale, with its line
 * items carried in ProductList as PendingSaleProduct objects. Most properties are plain
 * auto-properties tied to one column each. PreYhMoney alone keeps a backing field so its setter
 * can call the inherited OnPropertyChanged. The employee and supplier name and code columns are
 * flagged IgnoreAdd and IgnoreUpdate, while the vip name, code and phone columns are not.
 * SupplierNameOrCount maps to no column and is computed from ProductList on every read.
 */
using NordeTec.common.annotation;
using NordeTec.common.model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordeTec.pending.model
{
    [ByTable(Table = "t_pending_sale")]
    public class PendingSale : OrderBaseModel
    {
        /// <summary>
        /// id
        /// </summary>
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 编码
        /// </summary>
        [ByTable(Column = "sale_code")]
        public string SaleCode
        {
            get;
            set;
        }

        /// <summary>
        /// 会员id
        /// </summary>
        [ByTable(Column = "vip_id")]
        public string VipId
        {
            get;
            set;
        }

        /// <summary>
        /// 供货商id
        /// </summary>
        [ByTable(Column = "supplier_id")]
        public string SupplierId
        {
            get;
            set;
        }

        /// <summary>
        /// 商品数量
        /// </summary>
        [ByTable(Column = "product_count")]
        public decimal? ProductCount
        {
            get;
            set;
        }

        /// <summary>
        /// 销售总价
        /// </summary>
        [ByTable(Column = "sale_money")]
        public decimal? SaleMoney
        {
            get;
            set;
        }

        /// <summary>
        /// Backing field for PreYhMoney, kept explicit so the setter can raise a notification; no
        /// other property in this class has one.
        /// </summary>
        private decimal? _preYhMoney;
        /// <summary>
        /// 前台预优惠金额
        /// </summary>
        [ByTable(Column = "pre_yh_money")]
        public decimal? PreYhMoney
        {
            set
            {
                _preYhMoney = value;
                // The property name is passed as a string literal, so renaming PreYhMoney means
                // updating this string as well.
                OnPropertyChanged("PreYhMoney");
            }
            get
            {
                return _preYhMoney;
            }
        }

        /// <summary>
        /// 状态
        /// </summary>
        [ByTable(Column = "state")]
        public byte? State
        {
            get;
            set;
        }

        /// <summary>
        /// 通知单据id
        /// </summary>
        [ByTable(Column = "notice_order_id")]
        public string NoticeOrderId
        {
            get;
            set;
        }
        /// <summary>
        /// 昵称
        /// </summary>
        [ByTable(Column = "employee_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string EmployeeName
        {
            get;
            set;
        }
        /// <summary>
        /// 工号
        /// </summary>
        [ByTable(Column = "employee_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string EmployeeCode
        {
            get;
            set;
        }
        /// <summary>
        /// 采单商品列表
        /// </summary>
        public List<PendingSaleProduct> ProductList
        {
            // ProductList carries no ByTable attribute, so it maps to no column; as an
            // auto-property it starts as null, which SupplierNameOrCount answers with null.
            get;
            set;
        }
        /// <summary>
        /// 会员名
        /// </summary>
        [ByTable(Column = "vip_name")]
        public string VipName
        {
            get;
            set;
        }
        /// <summary>
        /// 会员编码
        /// </summary>
        [ByTable(Column = "vip_code")]
        public string VipCode
        {
            get;
            set;
        }

        /// <summary>
        /// 会员手机号
        /// </summary>
        [ByTable(Column = "vip_mobile_phone")]
        public string VipMobilePhone
        {
            get;
            set;
        }


        /// <summary>
        /// 供应商名称
        /// </summary>
        [ByTable(Column = "supplier_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplierName
        {
            get;
            set;
        }
        /// <summary>
        /// 供应商编码
        /// </summary>
        [ByTable(Column = "supplier_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplierCode
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商姓名 或 供应商数量
        /// </summary>
        public string SupplierNameOrCount
        {
            get
            {
                // A null list yields null, while an empty list goes on to the count branch and
                // yields the string "0".
                if (this.ProductList != null)
                {
                    // Collects distinct supplier names in first-seen order; Contains compares
                    // strings by value, and a null SupplierName is kept as one entry like any
                    // other name.
                    List<string> supplierNames = new List<string>();
                    foreach (PendingSaleProduct p in this.ProductList)
                    {
                        if (!supplierNames.Contains(p.SupplierName))
                        {
                            supplierNames.Add(p.SupplierName);
                        }
                    }

                    // Example: items from suppliers A, B, A give the list [A, B], so the count
                    // branch returns "2"; items from A, A give [A] and return "A"; items whose
                    // names are all null return null.
                    if (supplierNames.Count == 1)
                    {
                        return supplierNames.FirstOrDefault();
                    }
                    else
                    {
                        // Reached when there are two or more distinct names, or zero when
                        // ProductList is empty.
                        return Convert.ToString(supplierNames.Count);
                    }
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 重量
        /// </summary>
        [ByTable(Column = "product_weight")]
        public decimal? ProductWeight
        {
            set;
            get;
        }
    }
}
