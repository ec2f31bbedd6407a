/*
 * A bindable model for one supplier expense entry. Most setters store their value and raise
 * PropertyChanged with the calling property's name, so bound controls refresh. PayMoney,
 * SupplierName and SupplierCode are plain auto-properties and raise no notification.
 * PayMoneyAsStringForInput keeps the typed text and the decimal PayMoney in step: it normalizes
 * the text, caps the amount, and stores both.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NordeTec.common;
using NordeTec.Properties;

namespace NordeTec.sz.model {
    public class SupplierSzInfo : INotifyPropertyChanged {
        private string _supplierNameWithCode;
        private string _payMoneyAsStringForInput;
        public string SupplyCarNo {
            get => _supplyCarNo;
            set {
                _supplyCarNo = value;
                OnPropertyChanged();
            }
        }

        public bool IsCarNoShow {
            get => _isCarNoShow;
            set {
                _isCarNoShow = value;
                OnPropertyChanged();
            }
        }

        public decimal? PayMoney { get; set; }

        /// <summary>
        /// The text is first normalized by InputCheck.MakeDecimalValue and then parsed. Amounts
        /// above 9999999.99 are capped in both the text and PayMoney. For example, "12345678" is
        /// stored as "9999999.99", and PayMoney becomes 9999999.99M. Blank or whitespace input sets
        /// PayMoney to 0 but keeps the blank text as given.
        /// </summary>
        public string PayMoneyAsStringForInput {
            get => _payMoneyAsStringForInput;
            set {
                if (!string.IsNullOrWhiteSpace(value)) {
                    value = InputCheck.MakeDecimalValue(value);
                    decimal actualAmount1 = decimal.Parse(value);
                    if (actualAmount1 > 9999999.99M) {
                        value = "9999999.99";
                        actualAmount1 = 9999999.99M;
                    }

                    PayMoney = actualAmount1;
                }
                else {
                    PayMoney = decimal.Parse("0");
                }

                // The text is stored only after PayMoney is updated, so a listener reacting to
                // this notification already sees the matching amount.
                _payMoneyAsStringForInput = value;
                OnPropertyChanged();
            }
        }

        public string SupplierNameWithCode {
            get => _supplierNameWithCode;
            set {
                _supplierNameWithCode = value;
                OnPropertyChanged();
            }
        }

        public string SupplyBatchCode {
            get => _supplyBatchCode;
            set {
                _supplyBatchCode = value;
                OnPropertyChanged();
            }
        }
        public string Description {
            get => _description;
            set {
                _description = value;
                OnPropertyChanged();
            }
        }

        public string SupplierName { get; set; }
        public string SupplierCode { get; set; }
        private string _supplyCarNo;
        private bool _isCarNoShow;
        private string _supplyBatchCode;
        private string _description;
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
