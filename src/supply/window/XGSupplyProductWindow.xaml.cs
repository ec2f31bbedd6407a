/*
 * Lets the user pick product templates for one supplier in a WPF window. On load it fetches the
 * supplier's templates through ProductService and keeps the enabled ones that match the search
 * text. Templates whose Id is in the caller's initial map reuse that wrapper, with fresh display
 * fields, and are marked selected. Every wrapper goes into a master list and into an observable
 * list bound to the list box. Searching filters the master list into the observable list. Row
 * clicks, per-row checkboxes and the select-all box report each changed wrapper through the select
 * callback, and the window closes only when DoClose runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.app;
using NordeTec.confirm.window;
using NordeTec.customize;
using NordeTec.main.window;
using NordeTec.product.model;
using NordeTec.product.service;
using NordeTec.supply.model;

namespace NordeTec.supply.window
{
    /// <summary>
    /// XGSupplyProductWindow.xaml 的交互逻辑    小供平台的--选择商品资料窗口
    /// </summary>
    public partial class XGSupplyProductWindow
    {
        /// <summary>
        /// Raised once for each wrapper whose Selected flag this window changes, after the flag is
        /// set, so the caller can mirror the change.
        /// </summary>
        public delegate void XGProductSelectEvent(WrapperProductTemplate wrapperProductTemplate);
        private XGProductSelectEvent _productSelect;


        /// <summary>
        /// Raised by the close button and by Escape. Those paths do not close the window; it closes
        /// only when DoClose is called.
        /// </summary>
        public delegate void XGSupplyProductWindowCloseEvent(XGSupplyProductWindow supplyProductWindow);
        private XGSupplyProductWindowCloseEvent _supplyProductWindowClose;

        private readonly string _supplierId;

        /// <summary>
        /// Keyed by product template Id. The wrapper objects in it are the ones listed and changed
        /// here, so the caller sees changes through the same instances.
        /// </summary>
        private readonly Dictionary<string, WrapperProductTemplate> _initWrapperProductTemplateMap;

        #region 绑定变量
        /// <summary>
        /// Bound to ProductListBox in the Loaded handler. It holds only the wrappers that match the
        /// current search, in load order.
        /// </summary>
        private readonly ObservableCollection<WrapperProductTemplate> _observedProducts = new ObservableCollection<WrapperProductTemplate>();
        #endregion

        /// <summary>
        /// Master list of the wrappers built at load. Searches filter from here and never fetch
        /// again.
        /// </summary>
        private readonly List<WrapperProductTemplate> _wrapperProductList = new List<WrapperProductTemplate>();

        /// <summary>
        /// Stays null until the user types or searches. The load pass passes it to Like as it
        /// stands.
        /// </summary>
        private string _searchText;

        /// <summary>
        /// Created in ShowDialog. DoShow and DoHide read it, so they depend on ShowDialog having
        /// run first.
        /// </summary>
        private ShadeWindow _shadeWindow;

        public XGSupplyProductWindow(Window owner, string supplierId, Dictionary<string, WrapperProductTemplate> initWrapperProductTemplateMap, XGProductSelectEvent productSelect, XGSupplyProductWindowCloseEvent supplyProductWindowClose)
        {
            // These checks run before InitializeComponent, so no visual tree is built for a
            // rejected call. The initial map is not checked here.
            if (string.IsNullOrEmpty(supplierId) || productSelect == null || supplyProductWindowClose == null)
            {
                throw new Exception("缺少必要的参数！");
            }
            InitializeComponent();
            Owner = owner;
            _supplierId = supplierId;
            _initWrapperProductTemplateMap = initWrapperProductTemplateMap;
            _productSelect += productSelect;
            _supplyProductWindowClose += supplyProductWindowClose;
            // The size scales with the application-wide BasicFontSize resource. For example, 14
            // gives a height of 452.2 and a width of 452.2 × 3.3 / 2 = 746.13.
            var basicFontSize = (Double)Application.Current.Resources["BasicFontSize"];
            Height = basicFontSize * 32.3d;
            Width = Height * 3.3 / 2;
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            _supplyProductWindowClose(this);
        }


        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                _searchText = ((TextBox)sender).Text;
                DoSearch();
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds the visible list from _wrapperProductList. Each match is appended and numbered
        /// from 1 in visible order, so 2 matches out of 5 get Index 1 and 2. Rows that don't match
        /// keep their old Index and their Selected flag.
        /// </summary>
        private void DoSearch()
        {
            try
            {
                _observedProducts.Clear();
                var index = 1;
                foreach (var wrapperProductTemplate in _wrapperProductList)
                {
                    if (!wrapperProductTemplate.ProductTemplate.Like(_searchText))
                    {
                        continue;
                    }
                    _observedProducts.Add(wrapperProductTemplate);
                    wrapperProductTemplate.Index = index;
                    index++;
                }
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
            }
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return runs the same filter that TextChanged already runs on each edit.
            if (e.Key == Key.Return)
            {
                _searchText = ((TextBox)sender).Text;
                DoSearch();
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            _searchText = SearchTextBox.Text;
            DoSearch();
        }

        private void SupplyProductWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The data is fetched before ItemsSource is assigned, so the list box first reads an
            // already filled collection.
            RetrieveProductTemplateAndRender();
            ProductListBox.ItemsSource =_observedProducts;
        }

        private void RetrieveProductTemplateAndRender()
        {
            // Both lists are cleared first, so a repeat call rebuilds them rather than appending.
            _wrapperProductList.Clear();
            _observedProducts.Clear();
            var productTemplateList = ProductService.SelectAllProductTemplatesBySupplierId(_supplierId);
            if (productTemplateList == null || productTemplateList.Count <= 0)
            {
                return;
            }

            var index = 1;
            foreach (var productTemplate in productTemplateList)
            {
                // Only templates with EnableFlag 1 are listed.
                if (productTemplate.EnableFlag != 1)
                {
                    continue;
                }
                if (!productTemplate.Like(_searchText))
                {
                    continue;
                }
                WrapperProductTemplate wrapperProductTemplate;
                // A wrapper from the initial map gets the freshly fetched code, name, package,
                // origin and spec and is marked selected. Its other state, such as SupplyMode and
                // DidData, stays as the caller left it.
                if (_initWrapperProductTemplateMap.ContainsKey(productTemplate.Id))
                {
                    wrapperProductTemplate = _initWrapperProductTemplateMap[productTemplate.Id];
                    wrapperProductTemplate.ProductTemplate.ProductCode = productTemplate.ProductCode;
                    wrapperProductTemplate.ProductTemplate.ProductName = productTemplate.ProductName;
                    wrapperProductTemplate.ProductTemplate.ProductPackageName = productTemplate.ProductPackageName;
                    wrapperProductTemplate.ProductTemplate.ProduceAddress = productTemplate.ProduceAddress;
                    wrapperProductTemplate.ProductTemplate.ProductSpec = productTemplate.ProductSpec;
                    wrapperProductTemplate.Index = index;
                    wrapperProductTemplate.Selected = true;
                }
                else
                {
                    // A template that is not in the initial map gets a new wrapper numbered with
                    // the running index.
                    wrapperProductTemplate = new WrapperProductTemplate(productTemplate)
                    {
                        Index = index
                    };
                }
                _observedProducts.Add(wrapperProductTemplate);
                _wrapperProductList.Add(wrapperProductTemplate);
                index++;
            }
        }

        private void ProductListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click on the row (off its checkbox, which handles its own click) is the toggle.
            // It acts on the row the mouse is released over (the handler is set on each row), not
            // on SelectedItem, which can still be an earlier row.
            var wrapperProductTemplate = (WrapperProductTemplate)((ListViewItem)sender).DataContext;
            if (wrapperProductTemplate == null) return;

            // The SupplyMode check comes first and applies to deselecting too. After it, a
            // selected wrapper with DidData cannot be cleared. Only when both pass is the flag
            // flipped and the callback raised.
            if (!IsSupplyModeValid(wrapperProductTemplate.SupplyMode))
            {
                new MessageWindow("商品资料-勾选上架方式", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                return;
            }
           else if (wrapperProductTemplate.Selected && wrapperProductTemplate.DidData)
            {
                new MessageWindow("商品[" + wrapperProductTemplate.ProductTemplate.ProductName + "]已产生数据  不能删除！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                return;
            }
            wrapperProductTemplate.Selected = !wrapperProductTemplate.Selected;
            _productSelect?.Invoke(wrapperProductTemplate);
        }

        private bool IsSupplyModeValid(int supplyMode)
        {
            // Only supply modes 1 and 2 are accepted as set.
            return supplyMode == 2 || supplyMode == 1;
        }

        public void DoShow()
        {
            // Shows the shade and this window together, and DoHide hides both. This keeps the
            // dimmed backdrop in step with the picker.
            _shadeWindow.Visibility = Visibility.Visible;
            Visibility = Visibility.Visible;
        }

        public void DoHide()
        {
            _shadeWindow.Visibility = Visibility.Hidden;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Declared with new, so a call through a plain Window reference skips the shade. The shade
        /// takes the original owner and then becomes this window's owner, so Owner.Owner later
        /// reaches the original window. base.ShowDialog blocks until the window closes.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        public void DoClose()
        {
            // Reactivates the original window, which ShowDialog made the shade's owner.
            var owner = Owner.Owner;
            owner?.Activate();
            // Removes every handler from both delegates, then nulls them, so the window holds no
            // references to the caller's handlers.
            var toArray = _supplyProductWindowClose.GetInvocationList();
            foreach (var @delegate in toArray)
            {
                _supplyProductWindowClose -= (XGSupplyProductWindowCloseEvent)@delegate;
            }
            toArray = _productSelect.GetInvocationList();
            foreach (var @delegate in toArray)
            {
                _productSelect -= (XGProductSelectEvent)@delegate;
            }

            _productSelect = null;
            _supplyProductWindowClose = null;
            
            // ItemsSource is detached before the collections are emptied. Close runs before
            // Owner.Close, which shuts the shade window.
            ProductListBox.ItemsSource = null;
            _observedProducts.Clear();
            _wrapperProductList.Clear();
            Close();
            Owner.Close();
        }

        /// <summary>
        /// Toggles all visible rows only, not rows hidden by the search. If any visible row is
        /// unselected, every visible row must have a valid SupplyMode or nothing changes. When all
        /// visible rows are selected, or the list is empty, the deselect branch runs instead.
        /// </summary>
        private void AllSelectCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var isAllSelected = true;
            foreach (var wrapperProductTemplate in _observedProducts)
            {
                if (!wrapperProductTemplate.Selected)
                {
                    isAllSelected = false;
                    break;
                }
            }
            if (!isAllSelected)
            {
                foreach (var wrapperProductTemplate in _observedProducts)
                {
                    if (!IsSupplyModeValid(wrapperProductTemplate.SupplyMode))
                    {
                        new MessageWindow("商品资料-勾选上架方式", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                        return;
                    }
                }
                // Only rows that were unselected are set and reported, so the callback never fires
                // twice for one row.
                foreach (var wrapperProductTemplate in _observedProducts)
                {
                    if (wrapperProductTemplate.Selected)
                    {
                        continue;
                    }
                    wrapperProductTemplate.Selected = true;
                    _productSelect?.Invoke(wrapperProductTemplate);
                }
            }
            else
            {
                // Names are joined with a leading full-width comma, which Substring(1) removes.
                // For example, A and B give "，A，B", which becomes "A，B".
                var productNames = "";
                foreach (var wrapperProductTemplate in _observedProducts)
                {
                    if (!wrapperProductTemplate.Selected)
                    {
                        continue;
                    }
                    if (wrapperProductTemplate.DidData)
                    {
                        productNames += "，" + wrapperProductTemplate.ProductTemplate.ProductName;
                    }
                    else
                    {
                        // Rows without data are cleared and reported. Rows with data stay selected
                        // and are named in one message after the loop.
                        wrapperProductTemplate.Selected = false;
                        _productSelect?.Invoke(wrapperProductTemplate);
                    }
                }
                if (!string.IsNullOrWhiteSpace(productNames))
                {
                    new MessageWindow("商品[" + productNames.Substring(1) + "]已产生数据  不能删除！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                }
            }
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads Keyboard.IsKeyDown rather than e.Key. Escape only raises the close callback,
            // the same as the close button.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                Close_Click(null, null);
            }
        }

        private void ProductCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox's Tag holds its row's wrapper. When Click fires, IsChecked already
            // shows the new state, so a refused change resets the box to keep it in line with
            // Selected.
            var checkBox = (CheckBox)sender;
            var wrapperProductTemplate = (WrapperProductTemplate)checkBox.Tag;
            // A null IsChecked, the indeterminate state, goes to the uncheck branch.
            if (checkBox.IsChecked != null && (bool)checkBox.IsChecked)
            {

                if (!IsSupplyModeValid(wrapperProductTemplate.SupplyMode))
                {
                    new MessageWindow("商品资料-勾选上架方式", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    checkBox.IsChecked = false;
                    return;
                }

                wrapperProductTemplate.Selected = true;
                _productSelect?.Invoke(wrapperProductTemplate);
            }
            else
            {
                // A wrapper with DidData cannot be unchecked. The box is ticked again and the
                // callback is not raised.
                if (wrapperProductTemplate.DidData)
                {
                    new MessageWindow("商品[" + wrapperProductTemplate.ProductTemplate.ProductName + "]已产生数据  不能删除！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                    checkBox.IsChecked = true;
                    return;
                }
                wrapperProductTemplate.Selected = false;
                _productSelect?.Invoke(wrapperProductTemplate);
            }
        }



    }
}
