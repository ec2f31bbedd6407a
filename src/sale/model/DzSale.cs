/*
 * Wraps a Sale for a document list, adding selection, a row number and a preformatted creation
 * time. Only Selected raises change notifications, so later changes to Index or CreatedTime do not
 * reach bindings.
 */
using NordeTec.common.model;
using NordeTec.vip.model;

namespace NordeTec.sale.model
{
    /// <summary>
    /// 单据列表的一行：单据、是否选中、序号和显示用的创建时间
    /// </summary>
    public class DzSale : NotifyPropertyChangedModel
    {
        private bool _selected;

        public DzSale(Sale sale, Vip vip)
        {
            Sale = sale;
            Vip = vip;
        }

        public Sale Sale { get; }

        /// <summary>
        /// 单据的客户 (单据本身已带客户信息时为 null)
        /// </summary>
        public Vip Vip { get; }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        /// <summary>
        /// MM-dd HH:mm:ss
        /// </summary>
        public string CreatedTime { get; set; }

        public int Index { get; set; }
    }
}
