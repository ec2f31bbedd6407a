/*
 * Edits the rounding-off amount of each product line of a sale, posts the amounts to the server,
 * then hands them back to the sale order page and closes. Each product line is wrapped once so its
 * input text can be edited, and the wrapped list is both the binding source and the input to
 * Confirm_Click. ShowDialog puts a shade window between the caller and this dialog, and DoClose
 * relies on that by closing both, so ShowDialog is the required entry point. A failed save leaves
 * the dialog open, unless the server reports the document as voided; then the dialog closes and
 * the page is told to drop the sale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.confirm.window;
using NordeTec.main.window;
using NordeTec.sale.model;
using NordeTec.sale.page;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 货主抹零：按商品行填写抹零金额 (已核算的商品不能改)，保存后交回单据页面
    /// </summary>
    public partial class YhWindow : Window
    {
        private readonly SaleOrderPage _page;
        private readonly Sale _sale;
        private readonly List<YhWrapperSaleProduct> _products;
        private ShadeWindow _shadeWindow;

        // 操作锁，防止重复提交
        private volatile bool _isOnSubmit = false;

        public YhWindow(Window owner, SaleOrderPage page, Sale sale)
        {
            InitializeComponent();
            Owner = owner;
            // Size scales with the shared base font size; at 14 it gives 560 by 420.
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 40;
            Height = fontSize * 30;
            _page = page;
            _sale = sale;
            _products = sale.ProductList.Select(p => new YhWrapperSaleProduct(p)).ToList();
            ProductListView.ItemsSource = _products;
        }

        /// <summary>
        /// 保存各商品行的抹零 (PATCH /tenant/sales/yh)，成功后按商品行 Id 交回单据页面
        /// </summary>
        private async void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // The flag is checked and set on the UI thread before the first await, so a second
            // click during the request returns here.
            if (_isOnSubmit) return;
            _isOnSubmit = true;
            try
            {
                // Blank input counts as 0, and every line enters the map, calculated or not; line
                // ids must be distinct for ToDictionary. For example, inputs "" and "1.5" give 0
                // and 1.5.
                var yhMap = _products.ToDictionary(p => p.SaleProduct.Id,
                    p => string.IsNullOrWhiteSpace(p.YhForInput) ? 0 : Convert.ToDecimal(p.YhForInput));
                // Only lines not yet calculated are posted, each with its amount taken from the
                // map built above.
                var postSale = new PostSale
                {
                    Id = _sale.Id,
                    ProductList = _products.Where(p => !p.IsCalculated).Select(p => new PostSaleProduct
                    {
                        Id = p.SaleProduct.Id,
                        PreYhMoney = yhMap[p.SaleProduct.Id]
                    }).ToList()
                };
                LoadingWindow.Current.Show(this);
                // The request runs on a worker thread so the UI thread can keep showing the
                // loading window.
                var result = await Task.Run(() => ByHttpClient.Patch<Sale>("/tenant/sales/yh", postSale));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    // 单据已作废 (state 0)：关闭，单据窗口移除该单据
                    if (result.Code == "sync.000001" && result.Others != null && result.Others.ContainsKey("state") && Convert.ToString(result.Others["state"]) == "0")
                    {
                        // DoClose activates the window that opened the dialog before the page is
                        // told to clear the sale.
                        DoClose();
                        _page.UpdateSale(null, true, false, false);
                    }
                    return;
                }

                _page.UpdateYh(yhMap);
                // 重新显示单据，表头的抹零随之刷新
                _page.InitSale(_sale);
                DoClose();
            }
            finally
            {
                // The finally also hides the loading window if the request throws, and it releases
                // the submit lock on every path.
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
            }
        }

        /// <summary>
        ///     显示窗体
        /// </summary>
        public new void ShowDialog()
        {
            // The shade window is shown over the caller and then made this window's owner, so the
            // dialog sits above it.
            _shadeWindow = new ShadeWindow();
            _shadeWindow.Owner = Owner;
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        ///     关闭本身及父窗体
        /// </summary>
        private void DoClose()
        {
            // Owner is the shade window set in ShowDialog, so its own owner is the window that
            // opened the dialog; that window is activated, then this window and the shade are
            // closed.
            var parentNode = Owner.Owner;
            if (parentNode != null)
            {
                parentNode.Activate();
            }

            Close();
            Owner.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        ///     拖动窗体
        /// </summary>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard state is read directly rather than from the event's key, so any key press
            // while Escape is held also closes.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }
    }
}
