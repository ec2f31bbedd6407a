/*
 * Holds bindable values for the member list screen: a count, two summary fields and a search
 * keyword. Each setter stores the new value and raises PropertyChanged with its explicit name so
 * that bound controls refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NordeTec.Properties;

namespace NordeTec.vip.model {
    public class VipListModel : INotifyPropertyChanged {
        private string _czye;
        private decimal _ysqk;
        private string _keyword;
        private long _vipCount;

        public long VipCount {
            get => _vipCount;
            set {
                // The notification fires on every assignment, even when the value has not changed.
                _vipCount = value;
                OnPropertyChanged("VipCount");
            }
        }

        public string Czye {
            get => _czye;
            set {
                _czye = value;
                OnPropertyChanged("Czye");
            }
        }

        public decimal Ysqk {
            get => _ysqk;
            set {
                _ysqk = value;
                OnPropertyChanged("Ysqk");
            }
        }

        public string Keyword {
            get => _keyword;
            set {
                _keyword = value;
                OnPropertyChanged("Keyword");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raising the event with no subscribers does nothing, because of the null-conditional
        /// invoke. CallerMemberName fills in the name only when none is passed, and the setters
        /// here always pass one.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
