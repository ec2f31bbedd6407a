/*
 * Holds the money totals and type setting of a summary and raises PropertyChanged so bound views
 * refresh. Setting the Sale, Zc or Dx total recomputes BalanceMoney, and TotalDxMoneyAsString
 * turns typed text into TotalDxMoney, so text entry flows on into the balance. HsTypeCode is read
 * from the "hs_type" system parameter at construction and written back whenever it changes. It
 * also drives ShowProductForFillDx and the code held by each product in ObservedHsProducts.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using NordeTec.common;
using NordeTec.system.model;
using NordeTec.Properties;

namespace NordeTec.hs.model
{
    public class HsSummaryModel : INotifyPropertyChanged
    {
        private decimal _totalSaleMoney;
        private decimal _totalDxMoney;
        private decimal _totalZcMoney;
        /// <summary>
        /// Each of the three total setters overwrites this, so a value set directly on BalanceMoney
        /// lasts only until the next total changes.
        /// </summary>
        private decimal _balanceMoney;
        private int _hsTypeCode;
        /// <summary>
        /// The HsTypeCode setter copies the type code to every product held here.
        /// </summary>
        public readonly ObservableCollection<HsProduct> ObservedHsProducts = new ObservableCollection<HsProduct>();
        public readonly ObservableCollection<HsSz> ObservedSupplierSzs = new ObservableCollection<HsSz>();
        private string _supplyBatchCode;
        private string _supplierNameWithCode;
        private bool _showProductForFillDx;
        private string _totalDxMoneyAsString;
        private string _carNo;
        /// <summary>
        /// Starts true; nothing in this class changes it.
        /// </summary>
        private bool _hsTypeEnabled = true;

        public HsSummaryModel()
        {
            var hsType = SystemParam.Get("hs_type");
            // A null or blank parameter falls back to type 1; a non-numeric one makes
            // Convert.ToInt32 throw.
            _hsTypeCode = string.IsNullOrWhiteSpace(hsType) ? 1 : Convert.ToInt32(hsType);

            // Type 1 clears ShowProductForFillDx and any other code sets it, the same rule the
            // HsTypeCode setter applies.
            if (_hsTypeCode == 1)
            {
                ShowProductForFillDx = false;
            }
            else
            {
                ShowProductForFillDx = true;
            }

            foreach (HsProduct hsProduct in ObservedHsProducts)
            {
                hsProduct.HsTypeCode = _hsTypeCode;
            }
        }

        public bool HsTypeEnabled
        {
            get { return _hsTypeEnabled; }
            set
            {
                _hsTypeEnabled = value;
                OnPropertyChanged("HsTypeEnabled");
            }
        }

        public bool ShowProductForFillDx
        {
            get
            {
                return _showProductForFillDx;
            }
            private set
            {
                _showProductForFillDx = value;
                OnPropertyChanged("ShowProductForFillDx");
            }
        }

        public decimal TotalSaleMoney
        {
            get
            {
                return _totalSaleMoney;
            }
            set
            {
                _totalSaleMoney = value;
                // Balance is Sale minus Zc minus Dx, e.g. 1000 - 200 - 50 = 750; the BalanceMoney
                // notification fires before this property's own.
                BalanceMoney = TotalSaleMoney - TotalZcMoney - TotalDxMoney;
                OnPropertyChanged("TotalSaleMoney");
            }
        }

        public decimal TotalDxMoney
        {
            get
            {
                return _totalDxMoney;
            }
            set
            {
                _totalDxMoney = value;
                BalanceMoney = TotalSaleMoney - TotalZcMoney - TotalDxMoney;
                OnPropertyChanged("TotalDxMoney");
            }
        }

        public decimal TotalZcMoney
        {
            get
            {
                return _totalZcMoney;
            }
            set
            {
                _totalZcMoney = value;
                BalanceMoney = TotalSaleMoney - TotalZcMoney - TotalDxMoney;
                OnPropertyChanged("TotalZcMoney");
            }
        }

        public decimal BalanceMoney
        {
            get
            {
                return _balanceMoney;
            }
            set
            {
                // Stores the value as given, without recomputing it from the totals.
                _balanceMoney = value;
                OnPropertyChanged("BalanceMoney");
            }
        }

        public string TotalDxMoneyAsString
        {
            get
            {
                return _totalDxMoneyAsString;
            }
            set {
                
            // The text returned by MakeDecimalValue is what gets parsed, stored and shown.
            value = InputCheck.MakeDecimalValue(value);
                decimal tempTotalDxMoney = 0;
                // Blank text means a Dx total of zero; non-blank text must parse as a decimal or
                // Convert.ToDecimal throws.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    tempTotalDxMoney = Convert.ToDecimal(value);
                    // Amounts above 99999.99 are clamped and the text is rewritten to match, so
                    // typing 123456 leaves both the text and TotalDxMoney at 99999.99.
                    if (tempTotalDxMoney > 99999.99M)
                    {
                        tempTotalDxMoney = 99999.99M;
                        value = "99999.99";
                    }
                }

                // Going through the TotalDxMoney setter also recomputes BalanceMoney.
                TotalDxMoney = tempTotalDxMoney;
                _totalDxMoneyAsString = value;
                OnPropertyChanged("TotalDxMoneyAsString");
            }
        }

        public int HsTypeCode
        {
            get { return _hsTypeCode; }
            set
            {
                // An unchanged code returns early, so nothing is persisted and no notification is
                // raised.
                if (_hsTypeCode == value) return;
                _hsTypeCode = value;

                if (_hsTypeCode == 1)
                {
                    ShowProductForFillDx = false;
                    // Clearing the text through its setter zeroes TotalDxMoney and recomputes the
                    // balance, so switching to type 1 drops any Dx amount.
                    TotalDxMoneyAsString = "";
                }
                else
                {
                    ShowProductForFillDx = true;
                }

                foreach (HsProduct hsProduct in ObservedHsProducts)
                {
                    hsProduct.HsTypeCode = value;
                }

                // Persisting under "hs_type" makes any HsSummaryModel constructed later start with
                // this code.
                SystemParam.Set("hs_type", Convert.ToString(HsTypeCode));

                OnPropertyChanged("HsTypeCode");
            }
        }

        public string SupplierNameWithCode
        {
            get
            {
                return _supplierNameWithCode;
            }
            set
            {
                _supplierNameWithCode = value;
                OnPropertyChanged("SupplierNameWithCode");
            }
        }

        /// <summary>
        /// Plain auto-property, so changing it raises no PropertyChanged.
        /// </summary>
        public string SupplierName { get; set; }

        public string SupplyBatchCode
        {
            get
            {
                return _supplyBatchCode;
            }
            set
            {
                _supplyBatchCode = value;
                OnPropertyChanged("SupplyBatchCode");
            }
        }

        public string CarNo
        {
            get
            {
                return _carNo;
            }
            set
            {
                _carNo = value;
                OnPropertyChanged("CarNo");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying the handler first keeps an unsubscribe between the null check and the call
            // from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
