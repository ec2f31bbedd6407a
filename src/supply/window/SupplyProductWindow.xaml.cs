/*
 * Shows one supplier's enabled product templates in a window stacked above a shade window, and
 * lets the user tick or untick them. Each change is reported to the caller through the
 * product-select callback. Products are fetched once on load through ProductService, wrapped and
 * cached in _wrapperProductList. Searching only refilters that cache into _observedProducts, which
 * the list displays. A tick by row click, row checkbox or the select-all box is refused with a
 * message when the item's SupplyMode is not 1 or 2. ShowDialog must run first, because it creates
 * the shade window that DoShow, DoHide and DoClose rely on.
 */
using NordeTec.app;
using NordeTec.confirm.window;
using NordeTec.main.window;
using NordeTec.product.service;
using NordeTec.supply.model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.customize;

namespace NordeTec.supply.window
{
    /// <summary>
    /// SupplyProductWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplyProductWindow : Window
    {
        /// <summary>
        /// 商品选择/取消选择事件
        /// </summary>
        /// <param name="wrapperProductTemplate"></param>
        public delegate void ProductSelectEvent(WrapperProductTemplate wrapperProductTemplate);
        /// <summary>
        /// 该Window的关闭事件
        /// </summary>
        /// <param name="supplyProductWindow"></param>
        public delegate void SupplyProductWindowCloseEvent(SupplyProductWindow supplyProductWindow);
        /// <summary>
        /// 商品选择/取消选择事件
        /// </summary>
        private ProductSelectEvent _productSelect;
        /// <summary>
        /// 该Window的关闭事件
        /// </summary>
        private SupplyProductWindowCloseEvent _supplyProductWindowClose;
        /// <summary>
        /// 通过供应商Id查找商品资料
        /// </summary>
        private readonly string _supplierId;

        /// <summary>
        /// 查询框中的查询文本
        /// </summary>
        private string _searchText;
        /// <summary>
        /// 要观察显示的商品资料清单
        /// </summary>
        private readonly ObservableCollection<WrapperProductTemplate> _observedProducts = new ObservableCollection<WrapperProductTemplate>();
        /// <summary>
        /// 商品资料清单
        /// </summary>
        private readonly List<WrapperProductTemplate> _wrapperProductList = new List<WrapperProductTemplate>();

        /// <summary>
        /// 蒙版Window（可以及时关闭）
        /// </summary>
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// The owner may be null, but the supplier id and both callbacks are required; the window
        /// is sized from the application's BasicFontSize resource.
        /// </summary>
        public SupplyProductWindow(Window owner, string supplierId, ProductSelectEvent productSelect, SupplyProductWindowCloseEvent supplyProductWindowClose)
        {
            if (String.IsNullOrEmpty(supplierId) || productSelect == null || supplyProductWindowClose == null)
            {
                throw new Exception("缺少必要的参数！");
            }
            // ReSharper disable once PossibleNullReferenceException
            this.InitializeComponent();
            Owner = owner;
            _supplierId = supplierId;
            // Combining onto the still-null field leaves it holding only the given callback;
            // DoClose removes it again.
            _productSelect += productSelect;
            _supplyProductWindowClose += supplyProductWindowClose;
            // ReSharper disable once PossibleNullReferenceException
            var mainSalePageTemplateHeight = (double)Application.Current.Resources["BasicFontSize"];
            // With a BasicFontSize of 16, Height is 16 × 32.3 = 516.8 and Width is 516.8 × 3.3 / 2
            // = 852.72.
            Height = mainSalePageTemplateHeight * 32.3;
            Width = Height * 3.3 / 2.0;
        }


        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The button does not close the window itself; it hands this window to the caller's
            // close callback, which decides what to do.
            _supplyProductWindowClose(this);
        }

        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Search failures are only logged, so typing never raises an error to the user.
            try
            {
                // ReSharper disable once PossibleNullReferenceException
                _searchText = ((TextBox)sender).Text;
                DoSearch();
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// 查询查询框中的文本
        /// </summary>
        private void DoSearch()
        {
            try
            {
                // Rebuilds the visible list from the cache without fetching again, and renumbers
                // matches from 1.
                _observedProducts.Clear();
                // For example, if cached items A, B and C exist and only A and C match, A gets
                // Index 1 and C gets Index 2. B keeps its old Index while hidden.
                int i = 1;
                foreach (var wrapperProductTemplate in _wrapperProductList)
                {
                    // The load step already dropped disabled templates, so this check only repeats
                    // that rule.
                    if (wrapperProductTemplate.ProductTemplate.EnableFlag != 1) continue;
                    if (!wrapperProductTemplate.ProductTemplate.Like(_searchText)) continue;
                    _observedProducts.Add(wrapperProductTemplate);
                    wrapperProductTemplate.Index = i;
                    i++;
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter triggers a search here; ordinary typing is already handled by the
            // TextChanged handler.
            if (e.Key != Key.Return) return;
            // ReSharper disable once PossibleNullReferenceException
            _searchText = ((TextBox)sender).Text;
            DoSearch();
        }
        /// <summary>
        /// 点击查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            _searchText = SearchTextBox.Text;
            DoSearch();
        }

        /// <summary>
        /// 加载窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SupplyProductWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The data is filled before ItemsSource is bound, so the list shows the whole result
            // on its first render.
            RetrieveProductTemplateAndRender();
            ProductListBox.ItemsSource = _observedProducts;
        }

        /// <summary>
        /// 查询并显示
        /// </summary>
        private void RetrieveProductTemplateAndRender()
        {
            _wrapperProductList.Clear();
            _observedProducts.Clear();
            // If the result is null or empty, both lists stay empty and NoResourcePanel keeps
            // whatever visibility it already had.
            var productTemplateList = ProductService.SelectAllProductTemplatesBySupplierId(_supplierId);
            if (productTemplateList != null && productTemplateList.Count > 0)
            {
                NoResourcePanel.Visibility = Visibility.Collapsed;
                int i = 1;
                foreach (var productTemplate in productTemplateList)
                {
                    // 启用状态才显示
                    if (productTemplate.EnableFlag != 1) continue;
                    // 如果传入搜索关键字，就进行匹配检索
                    if (!productTemplate.Like(_searchText)) continue;

                    // Index counts only the kept templates, so the numbers shown stay consecutive
                    // even when disabled or unmatched ones are skipped.
                    var wrapperProductTemplate = new WrapperProductTemplate(productTemplate) { Index = i };
                    _observedProducts.Add(wrapperProductTemplate);
                    _wrapperProductList.Add(wrapperProductTemplate);

                    i++;
                }
            }
        }

        private void ProductListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles the item of the row the mouse is released over (the handler is set on each
            // row), not the list's SelectedItem, which can still be an earlier row.
            var item = (WrapperProductTemplate)((ListViewItem)sender).DataContext;
            // A row without a WrapperProductTemplate context is ignored.
            if (item == null) return;
            if(!IsSupplyModeValid(item.SupplyMode))
            {
                // An item whose supply mode is not valid cannot be ticked; its Selected flag is
                // left unchanged and no callback is raised.
                var confirmWindow = new MessageWindow("商品资料-勾选上架方式", false, false, this);
                confirmWindow.ShowDialog();
            }
            else
            {
                item.Selected = !item.Selected;
                _productSelect?.Invoke(item);
            }
        }


        private bool IsSupplyModeValid(int supplyMode)
        {
            // Only supply modes 1 and 2 allow an item to be ticked; every other value, including
            // 0, is refused.
            return supplyMode == 2 || supplyMode == 1;
        }

        /// <summary>
        /// 显示当前窗口
        /// </summary>
        public void DoShow()
        {
            // The shade window is shown and hidden together with this window so the backdrop
            // matches; it is null until ShowDialog has run.
            _shadeWindow.Visibility = Visibility.Visible;
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏当前窗口
        /// </summary>
        public void DoHide()
        {
            _shadeWindow.Visibility = Visibility.Hidden;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 显示当前窗口并阻塞后面的窗口
        /// </summary>
        public new void ShowDialog()
        {
            // The shade window is owned by the original owner and then becomes this window's
            // owner, so it sits between the two. A call through a Window-typed reference runs
            // Window.ShowDialog instead and skips this setup.
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        public void DoClose()
        {
            // At this point Owner is the shade window, so its Owner is the window passed to the
            // constructor, which gets focus back.
            var tmp = Owner.Owner;
            // ReSharper disable once PossibleNullReferenceException
            tmp?.Activate();
            // Every subscriber of both callbacks is removed before the fields are cleared, so
            // nothing is raised after closing.
            foreach (var someSupplyProductWindowClose in _supplyProductWindowClose.GetInvocationList())
            {
                _supplyProductWindowClose -= (SupplyProductWindowCloseEvent)someSupplyProductWindowClose;
            }
            foreach (var productSelectOrCancel in _productSelect.GetInvocationList())
            {
                _productSelect -= (ProductSelectEvent)productSelectOrCancel;
            }
            _productSelect = null;
            _supplyProductWindowClose = null;

            // The binding is detached before the collections are emptied, so the list does not
            // redraw each removal.
            ProductListBox.ItemsSource = null;
            _observedProducts.Clear();
            _wrapperProductList.Clear();

            // This window closes first, then its owner, which is the shade window created in
            // ShowDialog.
            Close();
            // ReSharper disable once PossibleNullReferenceException
            Owner.Close();
        }

        /// <summary>
        /// 全部选中复选框点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllSelectCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The list counts as all selected only if no visible item is unselected; an empty list
            // counts as all selected, and the else branch then does nothing.
            var isAllSelected = true;
            foreach (var wrapperProductTemplate in _observedProducts)
            {
                if (wrapperProductTemplate.Selected) continue;
                isAllSelected = false;
                break;
            }
            // 从全不选变成全选，同时触发所有商品的“选中”事件
            if (!isAllSelected)
            {
                // Every visible item is validated before any change is made. One invalid supply
                // mode shows a single message and selects nothing.
                foreach (var wrapperProductTemplate in _observedProducts)
                {
                    if (!IsSupplyModeValid(wrapperProductTemplate.SupplyMode))
                    {
                        var confirmWindow = new MessageWindow("商品资料-勾选上架方式", false, false, this);
                        confirmWindow.ShowDialog();
                        return;
                    }
                }
                // Only items that are still unselected are set and reported, so already-ticked
                // items do not raise a second callback.
                foreach (var wrapperProductTemplate in _observedProducts)
                {
                    if (wrapperProductTemplate.Selected) continue;
                    wrapperProductTemplate.Selected = true;
                    _productSelect?.Invoke(wrapperProductTemplate);
                }
            }
            // 从全选变成全不选，同时触发所有商品的“取消选中”事件
            else
            {
                // Only visible items are cleared; selected items hidden by the current search stay
                // selected.
                foreach (var wrapperProductTemplate in _observedProducts)
                {
                    if (!wrapperProductTemplate.Selected) continue;
                    wrapperProductTemplate.Selected = false;
                    _productSelect?.Invoke(wrapperProductTemplate);
                }
            }
        }

        /// <summary>
        /// 按下Esc键，关闭Window窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // This tests the keyboard state directly rather than e.Key, and closing goes through
            // the same callback as the close button.
            if(Keyboard.IsKeyDown(Key.Escape)) Close_Click(null, null);
        }

        private void ProductCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // ReSharper disable once PossibleNullReferenceException
            var sourceCheckbox = (CheckBox)sender;
            // ReSharper disable once PossibleNullReferenceException
            // ReSharper disable once PossibleInvalidCastExceptionInForeachLoop
            var wrapperProductTemplate = (WrapperProductTemplate) sourceCheckbox.Tag;
            // The checkbox's Tag carries its row's WrapperProductTemplate, and IsChecked already
            // holds the new state when Click fires.
            if (sourceCheckbox.IsChecked == true)
            {
                if (!IsSupplyModeValid(wrapperProductTemplate.SupplyMode))
                {
                    var confirmWindow = new MessageWindow("商品资料-勾选上架方式", false, false, this);
                    confirmWindow.ShowDialog();
                    // A refused tick is undone on the checkbox itself, and the item stays
                    // unselected without a callback.
                    sourceCheckbox.IsChecked = false;
                }
                else
                {
                    wrapperProductTemplate.Selected = true;
                    _productSelect?.Invoke(wrapperProductTemplate);
                }
            }
            else
            {
                // Unticking is never validated, so any item can always be deselected and reported.
                wrapperProductTemplate.Selected = false;
                _productSelect?.Invoke(wrapperProductTemplate);
            }
        }
    }
}
