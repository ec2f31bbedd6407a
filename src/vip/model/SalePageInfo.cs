/*
 * Holds the selected-document count for a payment list; every set raises a change notice, even
 * when the value is unchanged.
 */
using NordeTec.common.model;

namespace NordeTec.vip.model
{
    /// <summary>
    /// 付款单据列表的选择信息：已选单据数
    /// </summary>
    public class SalePageInfo : NotifyPropertyChangedModel
    {
        private int _selectedCount;

        public int SelectedCount
        {
            get => _selectedCount;
            set
            {
                _selectedCount = value;
                OnPropertyChanged(nameof(SelectedCount));
            }
        }
    }
}
