/*
 * Adds to the paging model a total expense amount that notifies bindings whenever it is assigned.
 */
using NordeTec.common;

namespace NordeTec.sz.model {
    public class SupplierSzPage : ByPage {
        private decimal _totalZcMoney;
        public decimal TotalZcMoney {
            get => _totalZcMoney;
            set {
                _totalZcMoney = value;
                OnPropertyChanged();
            }
        }
    }
}
