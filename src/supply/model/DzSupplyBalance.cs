/*
 * Wraps a supplier balance document as a selectable, numbered row for the payment document list,
 * with a preformatted time string.
 */
using NordeTec.common.model;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 付款单据列表的一行：单据、是否选中、序号和显示的创建时间
    /// </summary>
    public class DzSupplyBalance : NotifyPropertyChangedModel
    {
        private bool _selected;

        public DzSupplyBalance(SupplyBalance supplyBalance)
        {
            SupplyBalance = supplyBalance;
        }

        public SupplyBalance SupplyBalance { get; }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                // Only Selected raises change notification, so a bound check box follows it; Index
                // and CreatedTime are plain properties read when the row is bound.
                OnPropertyChanged(nameof(Selected));
            }
        }

        public int Index { get; set; }

        /// <summary>
        /// 创建时间 (MM-dd HH:mm:ss)
        /// </summary>
        public string CreatedTime { get; set; }
    }
}
