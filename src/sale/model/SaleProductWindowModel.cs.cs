/*
 * Backs the dialog for editing one cart line in sale or return mode, keeping price, count, weight,
 * total and the amount cut from the total in step. The constructor copies starting values from the
 * CartProduct and writes the string backing fields directly, so no recalculation runs on opening.
 * Later edits arrive as text through the *AsString setters, which normalize it with
 * InputCheck.MakeDecimalValue, clamp it, store the decimal and then run ResetTotalMoney,
 * ResetYhMoney and ResetAverageWeight as the edit requires. ResetYhMoney replays the current
 * MlMode through ResetMl, which derives YhMoney from the digits of TotalMoneyAsString, so the
 * total string must be refreshed first. Typing a YhMoneyAsString value clears MlMode, which ends
 * the automatic cut.
 */
using System;
using NordeTec.common;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.product.model;
using NordeTec.tenant.model;

namespace NordeTec.sale.model
{
    //销售/退货商品弹出窗口（对应SaleProductWindowModel）。
    public class SaleProductWindowModel : NotifyPropertyChangedModel
    {
        /// <summary>
        /// Set in the constructor only when the starting weight is zero and the weight unit code is
        /// "1", set true again by each weight edit under that code, and cleared after doubling.
        /// </summary>
        private bool _showMulti2;
        private string _productPriceAsString;
        private string _productCountAsString;
        private string _productWeightAsString;
        private string _totalMoneyAsString;
        private string _totalMoneyAfterYhAsString;
        private string _averageWeight;
        private string _yhMoneyAsString;
        private string _mlText;
        /// <summary>
        /// One of five cut codes recognized by the MlMode setter and ResetMl; any other value means
        /// no automatic cut.
        /// </summary>
        private string _mlMode;
        public string ProductCountPlaceHolder { get; set; }
        /// <summary>
        /// Source of all starting values; its Product flags decide weight versus package pricing in
        /// ResetTotalMoney, the count setter and ResetAverageWeight.
        /// </summary>
        public CartProduct CartProduct { get; private set; }

        //对话框的标题（销售/退货）
        public string ModalTitle { get; private set; }

        //称重销售/按件退货等标签标题
        public string SaleModeTitle { get; private set; }

        //单价可以为0
        public bool Dpzr { get; private set; }

        public int MaxCount { get; private set; }    //最大数量99999

        public decimal MaxWeight { get; private set; }//最大重量99999.9

        /// <summary>
        /// Upper bound for ProductPriceAsString: the listed weight or package price, or 9999.99
        /// whenever Dpzr is set, including when no listed price applies.
        /// </summary>
        public decimal MaxPrice { get; private set; }//最大售价、退货价

        public string ProductTitle { get; set; }

        //数量
        public decimal ProductCount { get; set; }

        //重量
        public decimal ProductWeight { get; set; }

        //售价
        public decimal ProductPrice { get; set; }

        /// <summary>
        /// Total before the cut; ResetTotalMoney recomputes it as price times weight or count,
        /// rounded to 2 places, and the MWYJF branch and the YhMoneyAsString cap read it.
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Amount subtracted from TotalMoney to give TotalMoneyAfterYhAsString; it is changed
        /// together with _yhMoneyAsString so the two match.
        /// </summary>
        public decimal YhMoney { get; set; }

        public string MlText
        {
            set
            {
                _mlText = value;
                OnPropertyChanged("MlText");
            }
            get { return _mlText; }
        }

        /// <summary>
        /// Writing a code also writes MlText, so the label follows the mode; null, empty or unknown
        /// codes give an empty label. It does not recompute YhMoney; ResetMl does that.
        /// </summary>
        public string MlMode
        {
            set
            {
                _mlMode = value;
                if (_mlMode == "MF")
                {
                    MlText = @"抹分";
                }
                else if (_mlMode == "MJF")
                {
                    MlText = @"抹角分";
                }
                else if (_mlMode == "MWYJF")
                {
                    MlText = @"抹伍元角分";
                }
                else if (_mlMode == "MYJF")
                {
                    MlText = @"抹元角分";
                }
                else if (_mlMode == "MSYJF")
                {
                    MlText = @"抹拾元角分";
                }
                else
                {
                    MlText = "";
                }
            }
            get { return _mlMode; }
        }

        /// <summary>
        /// Seeds every value from the cart line without going through the string setters, so
        /// opening the dialog keeps the cart's stored total and YhMoney instead of recomputing
        /// them.
        /// </summary>
        public SaleProductWindowModel(CartProduct cartProduct, SaleTenantConfig saleTenantConfig)
        {
            CartProduct = cartProduct;
            ProductTitle = @"商品:" + cartProduct.Product.ProductName;
            MaxCount = 99999;
            MaxWeight = (decimal)99999.9;
            // Both branches leave SaleModeTitle null when the product is sold neither by weight
            // nor by package.
            if (cartProduct.IsBackSaleMode)
            {
                ModalTitle = @"退货";
                if (cartProduct.Product.IsSaleByWeight == true)
                {
                    SaleModeTitle = @"称重退货";
                }
                else if(cartProduct.Product.IsSaleByPackage == true)
                {
                    SaleModeTitle = @"按件退货";
                }
            }
            else
            {
                ModalTitle = @"销售";
                if (cartProduct.Product.IsSaleByWeight == true)
                {
                    SaleModeTitle = @"称重销售";
                }
                else if (cartProduct.Product.IsSaleByPackage == true)
                {
                    SaleModeTitle = @"按件销售";
                }
            }
            //件数是否必须填？
            if (cartProduct.Product.IsSupplyByPackage == true)
            {
                ProductCountPlaceHolder = @"填写件数";
            }
            else if (cartProduct.Product.IsSupplyByWeight == true)
            {
                ProductCountPlaceHolder = @"选填";
            }
            // Listed price for the active sale mode, kept only for the zero test below; it stays 0
            // when neither sale flag is true.
            var price = new decimal(0);
            if (cartProduct.Product.IsSaleByWeight == true)
            {
                MaxPrice = cartProduct.Product.WeightPrice != null ? cartProduct.Product.WeightPrice.Value : 0;
                price = cartProduct.Product.WeightPrice != null ? cartProduct.Product.WeightPrice.Value : 0;
            }
            else if (cartProduct.Product.IsSaleByPackage == true)
            {
                MaxPrice = cartProduct.Product.PackagePrice != null ? cartProduct.Product.PackagePrice.Value : 0;
                price = cartProduct.Product.PackagePrice != null ? cartProduct.Product.PackagePrice.Value : 0;
            }
            //设置允许单价为0
            if (saleTenantConfig.AllowFreePrice)
            {
                MaxPrice = (decimal)9999.99;
                Dpzr = true;
            }
            else
            {
                Dpzr = false;
                // A product without a listed price is handled like free pricing, so the price
                // entry is not capped at zero.
                if (price == 0)
                {
                    MaxPrice = (decimal)9999.99;
                    Dpzr = true;
                }
            }

            // Zero values show as empty strings so the input boxes start blank rather than showing
            // "0".
            ProductCount = cartProduct.Count;
            if (cartProduct.Count == 0)
                _productCountAsString = "";
            else
                _productCountAsString = MathCalculateUtil.ToString(cartProduct.Count, "0.####");

            ProductPrice = cartProduct.Price;
            if (ProductPrice == 0)
                _productPriceAsString = "";
            else
                _productPriceAsString = cartProduct.PriceAsString;

            ProductWeight = cartProduct.Weight;
            if (cartProduct.Weight==0)
            {
                _productWeightAsString = "";
                // With no weight yet and weight unit code "1", the doubling button starts visible;
                // a nonzero starting weight hides it.
                if (TenantConfig.GetProductWeightUnitCode() == @"1")
                {
                    _showMulti2 = true;
                }
            }
            else
            {
                _productWeightAsString = MathCalculateUtil.ToString(cartProduct.Weight, "0.####");
                _showMulti2 = false;
            }

            YhMoney = cartProduct.YhMoney;
            if (YhMoney == 0)
                _yhMoneyAsString = "";
            else
                _yhMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(YhMoney, 2);

            // Only the label is set here; ResetMl is not called, so the cart's YhMoney is kept as
            // stored.
            MlMode = cartProduct.SupplierMlMode;
            TotalMoney = cartProduct.TotalMoney;
            // These setters only store and notify; TotalMoneyAsString must hold a value before any
            // ResetMl call reads its digits.
            TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
            TotalMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney, 2);
            ResetAverageWeight();
        }

        //重置抹零(页面属性格式化为元)
        public void ResetMl(string mlMode)
        {
            //抹分
            if (mlMode == "MF")
            {
                // Each branch writes _yhMoneyAsString directly, because the YhMoneyAsString setter
                // would clear MlMode. For MF the last digit becomes hundredths: "12.34" cuts 0.04,
                // leaving 12.30.
                _yhMoneyAsString = "0.0" + TotalMoneyAsString.Substring(TotalMoneyAsString.Length - 1);
                YhMoney = Convert.ToDecimal(_yhMoneyAsString);
                TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
                MlMode = "MF";
            }//抹角分
            else if (mlMode == "MJF")
            {
                // The last two characters become the fraction: "12.34" cuts 0.34, leaving 12.00.
                _yhMoneyAsString = "0." + TotalMoneyAsString.Substring(TotalMoneyAsString.Length - 2);
                YhMoney = Convert.ToDecimal(_yhMoneyAsString);
                TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
                MlMode = "MJF";
            }//尾数抹零
            else if (mlMode == "MWYJF")
            {
                // Below 5 the whole total is cut, so the amount due becomes 0.00.
                if (TotalMoney < 5)
                {
                    _yhMoneyAsString = TotalMoneyAsString;
                }
                else
                {
                    // The cut is the units digit modulo 5 plus the fraction, bringing the total
                    // down to a multiple of 5: "17.35" has units digit 7 and cuts 2.35, leaving
                    // 15.00; "13.20" cuts 3.20, leaving 10.00.
                    string[] tmpArr = TotalMoneyAsString.Split(new char[] { '.' });
                    int lastNumber = Convert.ToInt32(tmpArr[0].Substring(tmpArr[0].Length - 1));
                    if (lastNumber < 5)
                    {
                        _yhMoneyAsString = lastNumber + @"." + tmpArr[1];
                    }
                    else
                    {
                        _yhMoneyAsString = (lastNumber - 5) + @"." + tmpArr[1];
                    }
                }
                YhMoney = Convert.ToDecimal(_yhMoneyAsString);
                TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
                MlMode = "MWYJF";
            }
            else if (mlMode == "MYJF")
            {
                // The last four characters are the units digit and fraction: "123.45" cuts 3.45,
                // leaving 120.00; a total string of four characters or fewer, such as "5.60", is
                // cut entirely.
                if (TotalMoneyAsString.Length > 4)
                {
                    _yhMoneyAsString = TotalMoneyAsString.Substring(TotalMoneyAsString.Length - 4);
                }
                else
                {
                    _yhMoneyAsString = TotalMoneyAsString;
                }
                YhMoney = Convert.ToDecimal(_yhMoneyAsString);
                TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
                MlMode = "MYJF";
            }
            else if (mlMode == "MSYJF")
            {
                // The last five characters cover tens, units and fraction: "123.45" cuts 23.45,
                // leaving 100.00; totals of five characters or fewer are cut entirely.
                if (TotalMoneyAsString.Length > 5)
                {
                    var tmpYh = TotalMoneyAsString.Substring(TotalMoneyAsString.Length - 5);
                    // A leading zero is dropped, so "105.20" yields "05.20" and then "5.20",
                    // leaving 100.00.
                    if (tmpYh.StartsWith("0"))
                        tmpYh = tmpYh.Substring(1);
                    _yhMoneyAsString = tmpYh;
                }
                else
                {
                    _yhMoneyAsString = TotalMoneyAsString;
                }
                YhMoney = Convert.ToDecimal(_yhMoneyAsString);
                TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
                MlMode = "MSYJF";
            }
            else
            {
                // Any unknown mode, including null or empty, clears the cut entirely, so the
                // after-cut total is the whole total again.
                MlMode = "";
                _yhMoneyAsString = "";
                YhMoney = 0;
                TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
            }
            // Raised once after any branch so bindings read the new backing field; the MlMode
            // setter has already refreshed MlText.
            OnPropertyChanged("YhMoneyAsString");
        }

        //优惠金额为文本属性　
        public string YhMoneyAsString
        {
            set
            {
                // Unchanged text is ignored, so a binding writing back the same value does not
                // clear an automatic cut.
                if (_yhMoneyAsString == value) return;
                // After a manual entry the mode is empty, so any later price, weight or count edit
                // runs ResetMl's last branch and sets YhMoney back to 0.
                MlMode = "";
                MlText = "";
                value = InputCheck.MakeDecimalValue(value);
                var yh = new decimal(0);
                if (!String.IsNullOrWhiteSpace(value))
                {
                    yh = Convert.ToDecimal(value);
                    // The cut is capped at the total: with TotalMoney 20.00, typing "25" stores 20
                    // and shows "20.00", leaving 0.00 due.
                    if (yh > TotalMoney)
                    {
                        yh = TotalMoney;
                        value = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney, 2);
                    }
                }
                YhMoney = yh;
                _yhMoneyAsString = value;

                TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
                OnPropertyChanged("YhMoneyAsString");
            }
            get { return _yhMoneyAsString; }
        }

        //价格为文本属性　
        public string ProductPriceAsString  
        {
            set
            {
                // The same-text guard keeps the recalculation chain from rerunning when a binding
                // writes back the stored text.
                if (_productPriceAsString == value) return;
                value = InputCheck.MakeDecimalValue(value);
                var price = new decimal(0);
                if (!String.IsNullOrWhiteSpace(value))
                {
                    price = Convert.ToDecimal(value);
                    // Text is rewritten only when capped; otherwise the typed text is kept, so
                    // "8.50" stays "8.50".
                    if (price > MaxPrice)
                    {
                        price = MaxPrice;
                        value = MathCalculateUtil.ToString(MaxPrice, "0.####");
                    }
                }
                ProductPrice = price;
                _productPriceAsString = value;
                OnPropertyChanged("ProductPriceAsString");
                // Total first, then the cut, because ResetMl reads the digits of the refreshed
                // TotalMoneyAsString.
                ResetTotalMoney();
                ResetYhMoney();
            }
            get { return _productPriceAsString; }
        }

        //数量为文本属性　
        public string ProductCountAsString
        {
            set
            {
                if (_productCountAsString == value) return;
                value = InputCheck.MakeDecimalValue(value);
                var count = new decimal(0);
                if (!String.IsNullOrWhiteSpace(value))
                {
                    count = Convert.ToDecimal(value);
                    // Clamped to the range 0 through MaxCount and always reformatted with up to
                    // four decimals, so "12.50" shows as "12.5".
                    if (count > MaxCount)
                    {
                        count = MaxCount;
                    }
                    if (count < 0)
                    {
                        count = 0;
                    }
                    value = MathCalculateUtil.ToString(count, "0.####");
                }
                _productCountAsString = value;
                ProductCount = count;
                OnPropertyChanged("ProductCountAsString");
                // Count changes the total only for package sales; under weight sales it feeds only
                // AverageWeight.
                if (CartProduct.Product.IsSaleByPackage == true)
                {
                    ResetTotalMoney();
                    ResetYhMoney();
                }
                ResetAverageWeight();
            }
            get { return _productCountAsString; }
        }

        public bool ShowMulti2
        {
            set
            {
                _showMulti2 = value;
                OnPropertyChanged("ShowMulti2");
            }
            get { return _showMulti2; }
        }

        /// <summary>
        /// Doubles the current weight and passes it through the ProductWeightAsString setter so
        /// total, cut and average are recomputed.
        /// </summary>
        public void ProductWeightMulti2()
        {
            ProductWeight *= 2;
            ProductWeightAsString = MathCalculateUtil.ToString(ProductWeight, "0.####");
            // Must follow the setter, which turns ShowMulti2 back on under weight unit code "1";
            // this hides the button after one use.
            ShowMulti2 = false;
        }

        //重量为文本属性　
        public string ProductWeightAsString
        {
            set
            {
                if (_productWeightAsString == value) return;
                value = InputCheck.MakeDecimalValue(value);
                var weight = new decimal(0);
                if (!String.IsNullOrWhiteSpace(value))
                {
                    weight = Convert.ToDecimal(value);
                    if (weight > MaxWeight)
                    {
                        weight = MaxWeight;
                        value = MathCalculateUtil.ToString(weight,"0.####");
                    }
                }
                ProductWeight = weight;
                _productWeightAsString = value;
                OnPropertyChanged("ProductWeightAsString");
                ResetTotalMoney();
                ResetYhMoney();
                ResetAverageWeight();
                // Every weight change, including clearing it, shows the doubling button again
                // under weight unit code "1"; other codes leave it as it is.
                if (TenantConfig.GetProductWeightUnitCode() == @"1")
                {
                    ShowMulti2 = true;
                }
            }
            get { return _productWeightAsString; }
        }

        //当重量、数量、价格改变时，需要重置抹零后的优惠金额
        private void ResetYhMoney()
        {
            // Replays the current mode against the new total; with no mode it sets YhMoney to 0,
            // discarding a manually typed amount.
            ResetMl(MlMode);
        }

        //总额为文本属性　
        public string TotalMoneyAsString
        {
            set
            {
                // The equality guard avoids repeat change events when a recalculation gives the
                // same text.
                if (_totalMoneyAsString == value) return;
                _totalMoneyAsString = value;
                OnPropertyChanged("TotalMoneyAsString");
            }
            get { return _totalMoneyAsString; }
        }

        //实收金额为文本属性　
        public string TotalMoneyAfterYhAsString
        {
            set
            {
                if (_totalMoneyAfterYhAsString == value) return;
                _totalMoneyAfterYhAsString = value;
                OnPropertyChanged("TotalMoneyAfterYhAsString");
            }
            get { return _totalMoneyAfterYhAsString; }
        }

        //平均重量只读
        public string AverageWeight
        {
            set
            {
                if (_averageWeight == value) return;
                _averageWeight = value;
                OnPropertyChanged("AverageWeight");
            }
            get { return _averageWeight; }
        }

        //重置总额
        private void ResetTotalMoney()
        {
            // Weight sales multiply by ProductWeight; all others multiply by ProductCount,
            // including products flagged neither way.
            if (CartProduct.Product.IsSaleByWeight == true)
            {
                TotalMoney = MathCalculateUtil.Round(ProductPrice * ProductWeight, 2);
            }
            else
            {
                TotalMoney = MathCalculateUtil.Round(ProductPrice * ProductCount, 2);
            }
            TotalMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney, 2);
            // Uses the current YhMoney; callers follow with ResetYhMoney, which replaces it and
            // this string.
            TotalMoneyAfterYhAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
        }

        //重置平均重量
        private void ResetAverageWeight()
        {
            // Non-weight products return here, so AverageWeight keeps its starting null for them.
            if (CartProduct.Product.IsSaleByWeight != true)
            {
                return;
            }
            // Empty weight text or a zero count gives an empty string and avoids dividing by zero;
            // otherwise weight over count is shown to one decimal, so weight 24 and count 5 give
            // "4.8".
            if (string.IsNullOrWhiteSpace(_productWeightAsString))
            {
                AverageWeight = "";
            }
            else if (ProductCount == 0)
            {
                AverageWeight = "";
            }
            else
                AverageWeight = MathCalculateUtil.RoundAsString(ProductWeight / ProductCount, 1);
        }
    }
}
