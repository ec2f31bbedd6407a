/*
 * Holds a count and a money total for a quick summary, raising PropertyChanged on each set so
 * bound views refresh. The two values are set independently, and nothing here derives one from the
 * other.
 */
using System.ComponentModel;
using NordeTec.Properties;

namespace NordeTec.hs.model
{
    public sealed class HsSzQuickSummaryModel : INotifyPropertyChanged
    {
        private decimal _totalMoney;
        private int _count;

        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                // Notifies even when the new value equals the old one.
                _count = value;
                OnPropertyChanged("Count");
            }
        }

        public decimal TotalMoney
        {
            get
            {
                return _totalMoney;
            }
            set
            {
                _totalMoney = value;
                OnPropertyChanged("TotalMoney");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
