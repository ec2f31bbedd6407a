/*
 * Holds one line item of a pending sale, mapped by ByTable to t_pending_sale_product, with sale_id
 * holding the sale's id. Unlike PendingSale it has no base class, so it raises no change
 * notifications. Product name, package name, spec, code and supplier name are flagged IgnoreAdd
 * and IgnoreUpdate. Three properties carry no ByTable attribute and map to no column:
 * PriceAfterDiscount, and two read-only strings that format weight and count for display,
 * returning a backslash when the value is missing or zero.
 */
using NordeTec.common.annotation;
using NordeTec.common.utils;
using System.Collections.Generic;

namespace NordeTec.pending.model
{
    [ByTable(Table = "t_pending_sale_product")]
    public class PendingSaleProduct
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
        /// 排序
        /// </summary>
        [ByTable(Column = "px")]
        public int? Px
        {
            get;
            set;
        }

        /// <summary>
        /// 采单id
        /// </summary>
        [ByTable(Column = "sale_id")]
        public string SaleId
        {
            get;
            set;
        }

        /// <summary>
        /// 商品id
        /// </summary>
        [ByTable(Column = "product_id")]
        public string ProductId
        {
            get;
            set;
        }

        /// <summary>
        /// 商品模板id
        /// </summary>
        [ByTable(Column = "product_template_id")]
        public string ProductTemplateId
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
        /// 供货批次id
        /// </summary>
        [ByTable(Column = "supply_batch_id")]
        public string SupplyBatchId
        {
            get;
            set;
        }

        /// <summary>
        /// 供货批次编码
        /// </summary>
        [ByTable(Column = "supply_batch_code")]
        public string SupplyBatchCode
        {
            get;
            set;
        }

        /// <summary>
        /// 供货批次状态
        /// </summary>
        [ByTable(Column = "supply_batch_state")]
        public int? SupplyBatchState
        {
            get;
            set;
        }

        /// <summary>
        /// 供货车牌号
        /// </summary>
        [ByTable(Column = "supply_car_no")]
        public string SupplyCarNo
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
            // Nullable like every numeric column in this class; ProductCountAsString treats null
            // the same as zero.
            get;
            set;
        }

        /// <summary>
        /// 销售方式
        /// </summary>
        [ByTable(Column = "sale_mode")]
        public int? SaleMode
        {
            get;
            set;
        }

        /// <summary>
        /// 供货方式
        /// </summary>
        [ByTable(Column = "supply_mode")]
        public int? SupplyMode
        {
            get;
            set;
        }

        /// <summary>
        /// 商品重量
        /// </summary>
        [ByTable(Column = "product_weight")]
        public decimal? ProductWeight
        {
            // ProductWeightAsString reads this value and shows null and zero alike as a backslash.
            get;
            set;
        }

        /// <summary>
        /// 该商品不同重量的价格（单价）
        /// </summary>
        [ByTable(Column = "product_price")]
        public decimal? ProductPrice
        {
            // Per-unit price for this weight; PriceAfterDiscount below returns exactly this value.
            get;
            set;
        }

        /// <summary>
        /// 销售金额
        /// </summary>
        [ByTable(Column = "sale_money")]
        public decimal? SaleMoney
        {
            get;
            set;
        }





        /// <summary>
        /// 前台预优惠(减法)金额
        /// </summary>
        [ByTable(Column = "pre_yh_money")]
        public decimal? PreYhMoney
        {
            // Per-item front-end pre-discount amount, described as subtractive; no member of this
            // class reads it.
            get;
            set;
        }

        /// <summary>
        /// 优惠后价格
        /// </summary>
        public decimal? PriceAfterDiscount
        {
            // Has no setter and no column; it returns ProductPrice unchanged, so the two always
            // read the same, null included.
            get
            {
                return this.ProductPrice;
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
        /// 商品名称
        /// </summary>
        [ByTable(Column = "product_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductName
        {
            get;
            set;
        }
        /// <summary>
        /// 包装方式名称
        /// </summary>
        [ByTable(Column = "product_package_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductPackageName
        {
            get;
            set;
        }
        /// <summary>
        /// 商品规格
        /// </summary>
        [ByTable(Column = "product_spec", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductSpec
        {
            get;
            set;
        }
        /// <summary>
        /// 商品编码
        /// </summary>
        [ByTable(Column = "product_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductCode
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
            // Per-item supplier name that PendingSale.SupplierNameOrCount deduplicates to pick
            // either one name or a count of suppliers.
            get;
            set;
        }

        /// <summary>
        /// 商品重量（显示用）
        /// </summary>
        public string ProductWeightAsString
        {
            get
            {
                // GetValueOrDefault turns null into 0, so a missing weight and a zero weight both
                // return a single backslash; the literal "\\" is one escaped character.
                if (this.ProductWeight.GetValueOrDefault() == 0)
                {
                    return "\\";
                }
                // Every non-zero weight, negative values included, goes to
                // MathCalculateUtil.ToString together with the pattern "0.####".
                return MathCalculateUtil.ToString(this.ProductWeight.GetValueOrDefault(), "0.####");
            }
        }
        /// <summary>
        /// 商品数量（显示用）
        /// </summary>
        public string ProductCountAsString
        {
            get
            {
                // Same rule as the weight: a null or zero count shows as a backslash, and anything
                // else is formatted with the same pattern.
                if (this.ProductCount.GetValueOrDefault() == 0)
                {
                    return "\\";
                }
                return MathCalculateUtil.ToString(this.ProductCount.GetValueOrDefault(), "0.####");
            }
        }
    }
}
