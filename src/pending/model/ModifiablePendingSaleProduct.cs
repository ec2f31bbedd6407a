/*
 * Holds an editable copy of one pending-sale product line while the user edits it, keeping each
 * input both as bound text and as a parsed decimal. The count, weight and price setters parse and
 * cap their input and recompute TotalMoney as price times count or weight, depending on
 * ShowWeightInput. Each of these setters then clears the rounding discount, and the discount's own
 * setter caps it at TotalMoney. Within this class, the wrapped PendingSaleProduct is read only in
 * the constructor.
 */
using System;
using NordeTec.common;
using NordeTec.common.model;
using NordeTec.common.utils;

namespace NordeTec.pending.model
{
    /// <summary>
    /// 修改挂单时的商品行 (同 sale.model.ModifiableSaleProduct)：输入保存在这里，提交时才写回挂单商品
    /// </summary>
    public class ModifiablePendingSaleProduct : NotifyPropertyChangedModel
    {
        private string _productCountAsString;
        private string _productPriceAsString;
        private string _productWeightAsString;
        private decimal _totalMoney;
        private string _yhMoneyAsString;

        /// <summary>
        /// A missing count, weight, price or discount on the source line starts out as zero here.
        /// </summary>
        public ModifiablePendingSaleProduct(PendingSaleProduct pendingSaleProduct, bool allowFreePrice, bool allowPreYh)
        {
            PendingSaleProduct = pendingSaleProduct;

            // 允许自由定价时最高 9999.99，否则不能高于挂单时的价格
            MaxPrice = allowFreePrice ? 9999.99m : pendingSaleProduct.ProductPrice.GetValueOrDefault();

            ShowYhMoneyInput = allowPreYh;

            ProductCount = pendingSaleProduct.ProductCount.GetValueOrDefault();
            ProductWeight = pendingSaleProduct.ProductWeight.GetValueOrDefault();
            // 提交时与 PriceAfterDiscount 比较判断是否修改
            ProductPrice = pendingSaleProduct.PriceAfterDiscount.GetValueOrDefault();
            // 允许货主抹零或批次已核算时保留原抹零
            YhMoney = (allowPreYh || pendingSaleProduct.SupplyBatchState == 2) ? pendingSaleProduct.PreYhMoney.GetValueOrDefault() : 0;

            // A zero count or weight shows as an empty box rather than 0, the price always gets
            // two-decimal text, and the discount shows only when it is positive.
            _productCountAsString = ProductCount == 0 ? "" : MathCalculateUtil.ToString(ProductCount, "0.####");
            _productWeightAsString = ProductWeight == 0 ? "" : MathCalculateUtil.ToString(ProductWeight, "0.####");
            _productPriceAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(ProductPrice, 2);
            _yhMoneyAsString = YhMoney > 0 ? MathCalculateUtil.RoundAsStringWithDecimalExactly(YhMoney, 2) : "";

            // 按重量销售：金额 = 重量 × 单价，否则 件数 × 单价
            ShowWeightInput = pendingSaleProduct.SaleMode == 1;
            // Written to the field rather than the property, so construction raises no TotalMoney
            // change; it takes the stored SaleMoney as is instead of recomputing it from the
            // price.
            _totalMoney = pendingSaleProduct.SaleMoney.GetValueOrDefault();
        }

        public PendingSaleProduct PendingSaleProduct { get; private set; }

        /// <summary>
        /// 库存 (显示用)
        /// </summary>
        public string InventoryCountAsString { get; set; }

        /// <summary>
        /// Upper bound for ProductPriceAsString. For example, with free pricing off and a pending
        /// price of 8, typing 9.5 stores price 8 and shows the capped two-decimal text.
        /// </summary>
        private decimal MaxPrice { get; set; }

        /// <summary>
        /// True when the source line's SaleMode is 1; it decides whether weight or count multiplies
        /// the price into TotalMoney.
        /// </summary>
        public bool ShowWeightInput { get; private set; }

        public bool ShowYhMoneyInput { get; private set; }

        public string ProductCountAsString
        {
            get { return _productCountAsString; }
            set
            {
                // Blank input zeroes the count and, only when the line is sold by count, the
                // amount as well; the raw blank text is kept.
                if (string.IsNullOrWhiteSpace(value))
                {
                    if (ShowWeightInput == false)
                    {
                        TotalMoney = 0;
                    }
                    _productCountAsString = value;
                    ProductCount = 0;
                }
                else
                {
                    // After InputCheck.MakeDecimalValue the text is converted, capped at 99999 and
                    // shown again with 0.####, so 12.50 becomes 12.5. Sold by count, 3 at price
                    // 12.5 gives TotalMoney 37.5.
                    value = InputCheck.MakeDecimalValue(value);
                    var decVal = Convert.ToDecimal(value);
                    if (decVal > 99999)
                    {
                        decVal = 99999;
                    }
                    _productCountAsString = MathCalculateUtil.ToString(decVal, "0.####");
                    if (ShowWeightInput == false)
                    {
                        TotalMoney = MathCalculateUtil.Round(decVal * ProductPrice, 2);
                    }
                    ProductCount = decVal;
                }

                OnPropertyChanged(nameof(ProductCountAsString));
                // 件数、重量、单价变化后抹零清零
                ResetYhMoney();
            }
        }

        public string ProductWeightAsString
        {
            get { return _productWeightAsString; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    if (ShowWeightInput)
                    {
                        TotalMoney = 0;
                    }
                    ProductWeight = 0;
                }
                else
                {
                    value = InputCheck.MakeDecimalValue(value);
                    var decVal = Convert.ToDecimal(value);
                    // Capped at 99999.9, and the text is replaced as well. Otherwise the text
                    // after MakeDecimalValue is kept as typed, unlike the count, which is
                    // reformatted.
                    if (decVal > 99999.9m)
                    {
                        decVal = 99999.9m;
                        value = "99999.9";
                    }
                    if (ShowWeightInput)
                    {
                        TotalMoney = MathCalculateUtil.Round(decVal * ProductPrice, 2);
                    }
                    ProductWeight = decVal;
                }
                _productWeightAsString = value;
                OnPropertyChanged(nameof(ProductWeightAsString));
                ResetYhMoney();
            }
        }

        public string ProductPriceAsString
        {
            get { return _productPriceAsString; }
            set
            {
                // The text goes through MakeDecimalValue before the blank check; blank input
                // leaves price 0 and therefore TotalMoney 0.
                value = InputCheck.MakeDecimalValue(value);
                decimal decVal = 0;

                if (string.IsNullOrWhiteSpace(value) == false)
                {
                    decVal = Convert.ToDecimal(value);
                    if (decVal > MaxPrice)
                    {
                        decVal = MaxPrice;
                        value = MathCalculateUtil.RoundAsStringWithDecimalExactly(decVal, 2);
                    }
                }
                ProductPrice = decVal;
                // Every price edit recomputes TotalMoney, using weight or count according to
                // ShowWeightInput.
                TotalMoney = MathCalculateUtil.Round(decVal * (ShowWeightInput ? ProductWeight : ProductCount), 2);

                _productPriceAsString = value;
                OnPropertyChanged(nameof(ProductPriceAsString));
                ResetYhMoney();
            }
        }

        /// <summary>
        /// Called after every count, weight and price edit, so a discount that was capped against
        /// the old TotalMoney cannot remain. YhMoney itself raises no change notification; only its
        /// text does.
        /// </summary>
        private void ResetYhMoney()
        {
            YhMoney = 0;
            _yhMoneyAsString = "";
            OnPropertyChanged(nameof(YhMoneyAsString));
        }

        /// <summary>
        /// 抹零 (不超过金额)
        /// </summary>
        public string YhMoneyAsString
        {
            get { return _yhMoneyAsString; }
            set
            {
                // Identical text returns early, which skips both conversion and the change
                // notification.
                if (_yhMoneyAsString == value)
                {
                    return;
                }
                value = InputCheck.MakeDecimalValue(value);
                decimal decVal = 0;

                if (string.IsNullOrWhiteSpace(value) == false)
                {
                    decVal = Convert.ToDecimal(value);
                    // Capped at the current TotalMoney: with TotalMoney 37.50, typing 40 stores
                    // 37.50 and shows that text.
                    if (decVal > TotalMoney)
                    {
                        decVal = TotalMoney;
                        value = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney, 2);
                    }
                }
                YhMoney = decVal;
                _yhMoneyAsString = value;
                OnPropertyChanged(nameof(YhMoneyAsString));
            }
        }

        public decimal YhMoney { get; private set; }

        public decimal ProductPrice { get; private set; }

        public decimal ProductCount { get; private set; }

        public decimal ProductWeight { get; private set; }

        public decimal TotalMoney
        {
            get { return _totalMoney; }
            // The private setter raises PropertyChanged, so the amount on screen follows count,
            // weight and price edits.
            private set
            {
                _totalMoney = value;
                OnPropertyChanged(nameof(TotalMoney));
            }
        }
    }
}
