/*
 * Wraps a SaleProduct as an editable sale line whose text fields for count, weight, price and
 * YhMoney are parsed into decimals, with TotalMoney kept in step. The constructor seeds the
 * decimals and their display strings from the SaleProduct. Each quantity or price setter cleans
 * input with InputCheck.MakeDecimalValue, clamps it, recomputes TotalMoney from price times count
 * or weight (chosen by ShowWeightInput), notifies, and then clears YhMoney through ResetYhMoney.
 * Because YhMoneyAsString is capped at the current TotalMoney and is wiped by any other edit, it
 * has to be entered last.
 */
using System;
using NordeTec.common;
using NordeTec.common.model;
using NordeTec.common.utils;

namespace NordeTec.sale.model {
    public class ModifiableSaleProduct : NotifyPropertyChangedModel {
        private string _productCountAsString;
        private string _productPriceAsString;
        private string _productWeightAsString;
        private decimal _totalMoney;
        private string _yhMoneyAsString;

        public ModifiableSaleProduct(SaleProduct saleProduct, bool allowFreePrice, bool allowPreYh, bool showPreYhColumn) {
            SaleProduct = saleProduct;

            if (allowFreePrice) {
                // This decimal has value 999999 at scale 2, which is 9999.99, so free pricing caps
                // entries at 9999.99.
                MaxPrice = new decimal(999999, 0, 0, false, 2);
            } else {
                // Without free pricing, the price cannot rise above the product's list price. A
                // null list price gives 0, so every entry then clamps to 0.
                MaxPrice = saleProduct.ProductPrice.GetValueOrDefault();
            }

            ShowYhMoneyInput = allowPreYh;
            ShowPreYhColumn = showPreYhColumn;

            ProductCount = saleProduct.ProductCount.GetValueOrDefault();
            ProductWeight = saleProduct.ProductWeight.GetValueOrDefault();
            ProductPrice = saleProduct.PriceAfterSingleDiscount.GetValueOrDefault();
            // NotHs reads SaleProduct, so this line needs the assignment above. The carried
            // YhMoney is kept when allowPreYh is set or SupplyBatchState is 2, and is 0 otherwise.
            YhMoney = (allowPreYh || NotHs == false) ? saleProduct.PreYhMoney.GetValueOrDefault() : 0;

            // A zero count shows as empty text, so the placeholder appears. Up to four decimals
            // are kept.
            _productCountAsString = ProductCount == 0 ? "" : MathCalculateUtil.ToString(ProductCount, "0.####");
            _productWeightAsString = ProductWeight == 0 ? "" : MathCalculateUtil.ToString(ProductWeight, "0.####");
            _productPriceAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(ProductPrice, 2);
            _yhMoneyAsString = YhMoney > 0 ? MathCalculateUtil.RoundAsStringWithDecimalExactly(YhMoney, 2) : "";

            // SaleMode 1 makes weight, not count, the quantity that drives TotalMoney.
            ShowWeightInput = SaleProduct.SaleMode == 1;
            // The starting total comes from SaleMoney, not price times quantity, so the two can
            // differ until a field is edited.
            _totalMoney = saleProduct.SaleMoney.GetValueOrDefault();

            if (saleProduct.SupplyMode == 1) {
                ProductCountPlaceHolder = "选填";
            } else {
                ProductCountPlaceHolder = "填写件数";
            }
            
            
            Dpzr = true;
        }

        public bool ShowPreYhColumn { get; private set; }

        public bool NotHs {
            get { return SaleProduct.SupplyBatchState != 2; }
        }


        public string ProductCountPlaceHolder { get; set; }

        public SaleProduct SaleProduct { get; private set; }

        public bool Dpzr { get; set; }

        private decimal MaxPrice { get; set; }

        public bool ShowWeightInput { get; private set; }

        public string ProductCountAsString {
            get { return _productCountAsString; }
            set {
                // Clearing the count zeroes TotalMoney only in count mode. In weight mode the
                // total stays tied to weight.
                if (string.IsNullOrWhiteSpace(value)) {
                    if (ShowWeightInput == false) {
                        TotalMoney = 0;
                    }
                    _productCountAsString = value;
                    ProductCount = 0;
                } else {
                    value = InputCheck.MakeDecimalValue(value);
                    var decVal = Convert.ToDecimal(value);
                    // Counts are capped, so an entry of 123456 becomes 99999 and the stored text
                    // is reformatted to match.
                    if (decVal > 99999) {
                        decVal = 99999;
                    }
                    _productCountAsString = MathCalculateUtil.ToString(decVal, "0.####");
                    if (ShowWeightInput == false) {
                        // For example, a count of 3 at a price of 2.50 gives a TotalMoney of 7.50.
                        TotalMoney = MathCalculateUtil.Round(decVal * ProductPrice, 2);
                    }
                    ProductCount = decVal;
                }

                OnPropertyChanged(nameof(ProductCountAsString));
                // Every count edit clears YhMoney, because its cap depends on the total.
                ResetYhMoney();
            }
        }

        public string ProductWeightAsString {
            get { return _productWeightAsString; }
            set {
                if (string.IsNullOrWhiteSpace(value)) {
                    if (ShowWeightInput == true) {
                        TotalMoney = 0;
                    }
                    ProductWeight = 0;
                } else {
                    value = InputCheck.MakeDecimalValue(value);
                    var decVal = Convert.ToDecimal(value);
                    if (decVal > 99999.9m) {
                        decVal = 99999.9m;
                        // The text is replaced only when capped. Otherwise the cleaned input is
                        // stored as typed, so "1.50" stays "1.50", unlike count text, which is
                        // reformatted.
                        value = "99999.9";
                    }
                    if (ShowWeightInput == true) {
                        TotalMoney = MathCalculateUtil.Round(decVal*ProductPrice, 2);
                    }
                    ProductWeight = decVal;
                }
                _productWeightAsString = value;
                OnPropertyChanged(nameof(ProductWeightAsString));
                ResetYhMoney();
            }
        }

        public string ProductPriceAsString {
            get { return _productPriceAsString; }
            set {
                value = InputCheck.MakeDecimalValue(value);
                decimal decVal = 0;

                if (string.IsNullOrWhiteSpace(value) == false) {
                    decVal = Convert.ToDecimal(value);
                    // For example, with MaxPrice at 9999.99, an entry of 12000 becomes 9999.99 in
                    // both the value and the text.
                    if (decVal > MaxPrice) {
                        decVal = MaxPrice;
                        value = MathCalculateUtil.RoundAsStringWithDecimalExactly(decVal, 2);
                    }
                }
                ProductPrice = decVal;
                // For example, a price of 4 with a weight of 2.5 gives 10.00 in weight mode.
                if (ShowWeightInput) {
                    TotalMoney = MathCalculateUtil.Round(decVal * ProductWeight, 2);
                } else {
                    TotalMoney = MathCalculateUtil.Round(decVal * ProductCount, 2);
                }
                
                _productPriceAsString = value;
                OnPropertyChanged(nameof(ProductPriceAsString));
                ResetYhMoney();
            }
        }

        /// <summary>
        /// This writes the backing field directly, skipping the YhMoneyAsString setter and its
        /// clamp.
        /// </summary>
        private void ResetYhMoney() {
            YhMoney = 0;
            _yhMoneyAsString = "";
            OnPropertyChanged(nameof(YhMoneyAsString));
        }

        public string YhMoneyAsString {
            get { return _yhMoneyAsString; }
            set {
                // The raw input is compared with the stored text before cleaning.
                if (_yhMoneyAsString == value) {
                    return;
                }
                value = InputCheck.MakeDecimalValue(value);
                decimal decVal = 0;

                if (string.IsNullOrWhiteSpace(value) == false) {
                    decVal = Convert.ToDecimal(value);
                    // For example, with TotalMoney at 7.50, an entry of 10 is cut to 7.50.
                    if (decVal > TotalMoney) {
                        decVal = TotalMoney;
                        value = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney, 2);
                    }
                }
                YhMoney = decVal;
                _yhMoneyAsString = value;
                OnPropertyChanged(nameof(YhMoneyAsString));
            }
        }

        public bool ShowYhMoneyInput { get; set; }

        public decimal YhMoney { get; private set; }

        public decimal ProductPrice { get; private set; }

        public decimal ProductCount { get; private set; }

        public decimal ProductWeight { get; private set; }

        /// <summary>
        /// The setter notifies on every assignment, even an unchanged one, and does not reset
        /// YhMoney.
        /// </summary>
        public decimal TotalMoney {
            get { return _totalMoney; }
            set {
                _totalMoney = value;
                OnPropertyChanged(nameof(TotalMoney));
            }
        }
    }
}
