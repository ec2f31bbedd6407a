/*
 * Wraps a product template as a numbered, selectable row for the product picker. Index and
 * Selected raise change notification for bindings, and the supply mode is read through from the
 * template.
 */
using NordeTec.common.model;
using NordeTec.product.model;

namespace NordeTec.supply.model
{
    /// <summary>
    /// 选择商品资料列表的一行：商品模板、序号、是否选中、是否已产生数据
    /// </summary>
    public class WrapperProductTemplate : NotifyPropertyChangedModel
    {
        private int _index;
        private bool _selected;

        public WrapperProductTemplate(ProductTemplate productTemplate)
        {
            ProductTemplate = productTemplate;
        }

        public ProductTemplate ProductTemplate { get; }

        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                // Notifies by explicit name so the bound number updates whenever rows are
                // renumbered.
                OnPropertyChanged(nameof(Index));
            }
        }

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
        /// 上架方式 (商品资料的供货方式：1 称重 2 按件，未设置为 0)
        /// </summary>
        public int SupplyMode
        {
            // A template with no supply mode reads as 0, so checks against 1 or 2 match neither.
            get { return ProductTemplate.SupplyMode ?? 0; }
        }

        /// <summary>
        /// 已产生数据 (已有销售)，不能取消选择
        /// </summary>
        public bool DidData { get; set; }
    }
}
