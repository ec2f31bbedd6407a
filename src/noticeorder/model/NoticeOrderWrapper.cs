/*
 * Holds the display values for one notice order so that WPF bindings can follow them. Each
 * property with a backing field raises PropertyChanged under its own name when it is assigned, so
 * bound controls refresh. SupplierInfo and StateAsString are plain auto-properties and raise
 * nothing, so a bound control keeps showing whatever it read first.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NordeTec.Properties;

namespace NordeTec.noticeorder.model
{
    public class NoticeOrderWrapper : INotifyPropertyChanged
    {
        private long _orderCount;
        private string _createdTimeAsString;
        private string _vipInfo;
        private string _orderCode;
        private string _description;
        private string _address;

        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// No change notification is raised here, so assigning this after binding leaves the screen
        /// unchanged.
        /// </summary>
        public string SupplierInfo { get; set; }

        public string OrderCode
        {
            get { return _orderCode; }
            set
            {
                _orderCode = value;
                OnPropertyChanged();
            }
        }

        public string CreatedTimeAsString
        {
            get { return _createdTimeAsString; }
            set
            {
                _createdTimeAsString = value;
                OnPropertyChanged();
            }
        }

        public long OrderCount
        {
            get { return _orderCount; }
            set
            {
                _orderCount = value;
                OnPropertyChanged();
            }
        }

        public string VipInfo
        {
            get { return _vipInfo; }
            set
            {
                _vipInfo = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged();
            }
        }

        public string StateAsString { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 网单列表的一行对应的通知单 (商品明细、补打)
        /// </summary>
        public NoticeOrder NoticeOrder { get; set; }
    }
}
