/*
 * Extends ByPage with three money totals. Each setter stores the value and raises a change
 * notification under the property's own name on every write, with no equality check, so bindings
 * refresh even when the same total is assigned again.
 */
using NordeTec.common;

namespace NordeTec.sale.model
{
    public class VipJsPage : ByPage
    {
        private decimal _totalMoney;
        private decimal _totalPaidMoney;
        private decimal _totalPayDiscountMoney;

        public decimal TotalMoney
        {
            set
            {
                _totalMoney = value;
                OnPropertyChanged("TotalMoney");
            }
            get { return _totalMoney; }
        }

        public decimal TotalPaidMoney
        {
            set
            {
                _totalPaidMoney = value;
                OnPropertyChanged("TotalPaidMoney");
            }
            get { return _totalPaidMoney; }
        }

        public decimal TotalPayDiscountMoney
        {
            set
            {
                _totalPayDiscountMoney = value;
                OnPropertyChanged("TotalPayDiscountMoney");
            }
            get { return _totalPayDiscountMoney; }
        }
    }
}
