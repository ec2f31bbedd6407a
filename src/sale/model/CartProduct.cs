/*
 * Holds one cart line: the product, whether the line was created in return mode, and the amounts
 * confirmed in the product dialog. The constructor only seeds Price. Count, Weight, TotalMoney,
 * YhMoney and the rounding mode keep their defaults until InitValue stores the dialog's values and
 * notifies bindings.
 */
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.product.model;

namespace NordeTec.sale.model
{
    /// <summary>
    /// 购物车中的一行商品 (销售或退货)
    /// </summary>
    public class CartProduct : NotifyPropertyChangedModel
    {
        /// <summary>
        /// A product whose IsSaleByWeight is true starts at WeightPrice; false or null starts at
        /// PackagePrice. A missing price becomes 0.
        /// </summary>
        public CartProduct(Product product, bool isBackSaleMode)
        {
            Product = product;
            IsBackSaleMode = isBackSaleMode;
            // 售价默认为商品按销售方式设置的价格
            Price = product.IsSaleByWeight == true ? product.WeightPrice.GetValueOrDefault() : product.PackagePrice.GetValueOrDefault();
        }

        public Product Product { get; private set; }

        /// <summary>
        /// 退货模式
        /// </summary>
        public bool IsBackSaleMode { get; private set; }

        /// <summary>
        /// 库存不足已确认继续
        /// </summary>
        public bool IsNegativeConfirmed { get; set; }

        public decimal Count { get; private set; }
        public decimal Weight { get; private set; }
        public decimal Price { get; private set; }
        public decimal TotalMoney { get; private set; }
        public decimal YhMoney { get; private set; }

        /// <summary>
        /// 抹零方式 (MlModeEnum 名称，如 MF)
        /// </summary>
        public string SupplierMlMode { get; private set; }

        public string PriceAsString
        {
            // Passes the pattern 0.####, which keeps at most four decimals.
            get { return MathCalculateUtil.ToString(Price, "0.####"); }
        }

        /// <summary>
        /// 确认商品弹窗的录入
        /// </summary>
        public void InitValue(decimal count, decimal weight, decimal price, decimal totalMoney, decimal yhMoney, string mlMode)
        {
            // Values are stored as given; nothing here recomputes TotalMoney from count, weight
            // and price, so the caller must pass amounts that agree.
            Count = count;
            Weight = weight;
            Price = price;
            TotalMoney = totalMoney;
            YhMoney = yhMoney;
            SupplierMlMode = mlMode;
            // 通知全部属性，购物车行随之刷新
            OnPropertyChanged(null);
        }
    }
}
