/*
 * A dialog that lists the products it was given and lets the user re-enable them one at a time or
 * all together. Each action sends a PATCH to /tenant/products/batch with EnableFlag 1 on a
 * background task, and on success writes the same flag into local SQLite. Showing a single product
 * removes it from the list and closes the dialog once the list is empty, while showing all closes
 * it right away. The custom ShowDialog inserts a shade window as owner, and DoClose closes that
 * shade together with the dialog. A volatile flag keeps a second request from starting while one
 * is running.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using NordeTec.app;
using NordeTec.common;
using NordeTec.confirm.window;
using NordeTec.main.window;
using NordeTec.product.model;
using NordeTec.result;
using NordeTec.sale.model;

namespace NordeTec.product.window
{
    /// <summary>
    /// 隐藏产品列表
    /// </summary>
    public partial class HideProductListWindow
    {
        /// <summary>
        /// Bound to the ProductList control and filled on load from _productList; removing an item
        /// here removes its row on screen.
        /// </summary>
        private readonly ObservableCollection<Product> _observedProductList = new ObservableCollection<Product>();
        private readonly List<Product> _productList;

        // 操作锁，防止重复操作
        private volatile bool _isOnShowProduct = false;

        // 遮罩窗口
        private ShadeWindow _shadeWindow;

        public HideProductListWindow(Window owner, List<Product> productList)
        {
            InitializeComponent();

            Owner = owner;

            // Size scales with the LFontSize2 resource: a value of 20 gives width 565.2 and height
            // about 774.3.
            double baseFontSize = (double) Application.Current.Resources["LFontSize2"];

            double width = baseFontSize * 28.26;

            double height = width * 1.37;

            Width = width;

            Height = height;

            // Centered horizontally within the left 82% of the primary screen width, and
            // vertically on the full screen height.
            Left = (SystemParameters.PrimaryScreenWidth*0.82-width)/2;

            Top = (SystemParameters.PrimaryScreenHeight-Height)/2;

            _productList = productList;

            ProductList.ItemsSource = _observedProductList;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_productList == null || _productList.Count == 0) return;

            // Numbers the items from 1 in list order, writing Index onto the same Product objects
            // the caller passed in.
            long index = 0;
            foreach (Product product in _productList)
            {
                product.Index = ++index;
                _observedProductList.Add(product);
            }
        }

        /// <summary>
        /// 全部恢复显示事件
        /// </summary>
        private void ShowAllProduct_OnClick(object sender, RoutedEventArgs e)
        {
            // ShowAllProduct runs only when the confirm button of this message window raises its
            // event.
            MessageWindow window = new MessageWindow("确认全部恢复显示！", true, false, this);
            window.ConfirmButtonClick += ShowAllProduct;
            window.ShowDialog(false, true);
        }

        private async void ShowAllProduct()
        {
            if (_isOnShowProduct) return;

            _isOnShowProduct = true;
            try
            {
                if (_observedProductList == null || _observedProductList.Count <= 0)
                    return;
                // Two parallel lists are built: PostProduct items for the server, and minimal
                // Product objects holding only Id and EnableFlag for the local update.
                List<PostProduct> postProduct = new List<PostProduct>(_observedProductList.Count);
                List<Product> productList = new List<Product>(_observedProductList.Count);
                foreach (var product in _observedProductList)
                {
                    PostProduct newPost = new PostProduct
                    {
                        Id = product.Id,
                        EnableFlag = 1
                    };

                    postProduct.Add(newPost);

                    productList.Add(new Product {Id = product.Id, EnableFlag = 1});
                }

                LoadingWindow.Current.Show(this);
                Result<int> result =
                    await Task.Run(() => 
                        ByHttpClient.Patch<int>("/tenant/products/batch", postProduct, null));
                LoadingWindow.Current.Hide();
                // A code of "1" counts as success; a failure to update SQLite is only logged, and
                // the dialog still closes.
                if (result.Code == "1")
                {
                    try
                    {
                        SqliteHelper.Instance.Update(productList);
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }

                    DoClose();
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // Hiding again here closes the loading window even if the request throws; the flag
                // is cleared in the same place, so the buttons work again.
                LoadingWindow.Current.Hide();
                _isOnShowProduct = false;
            }
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Declared with new, so this version runs only when called through a HideProductListWindow
        /// reference; the shade becomes this dialog's owner, giving the chain original owner, then
        /// shade, then dialog.
        /// </summary>
        public new void ShowDialog()
        {
            // 显示遮罩
            _shadeWindow = new ShadeWindow {Owner = Owner};
            _shadeWindow.Show();
            Owner = _shadeWindow;

            base.ShowDialog();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void DoClose()
        {
            _observedProductList.Clear();

            // Owner is the shade at this point, so its owner, the original window, is activated
            // before the dialog and the shade are closed.
            Owner.Owner?.Activate();

            Close();

            Owner.Close();
        }

        /// <summary>
        /// 显示产品事件
        /// </summary>
        private void ShowProduct_OnClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the row's product; if it is not a Product this gives null,
            // and DoShowProduct then does nothing.
            Product product = ((Button)sender).Tag as Product;

            DoShowProduct(product);
        }

        private async void DoShowProduct(Product product)
        {
            if (_isOnShowProduct) return;

            _isOnShowProduct = true;
            try
            {
                if (product == null) return;

                var postProduct = new List<PostProduct>
                {
                    new PostProduct
                    {
                        Id = product.Id,
                        EnableFlag = 1
                    }
                };

                LoadingWindow.Current.Show(this);

                Result<int> result =
                    await Task.Run(() => 
                        ByHttpClient.Patch<int>("/tenant/products/batch", postProduct, null));

                // 隐藏遮罩层
                LoadingWindow.Current.Hide();

                if (result.Code == "1")
                {
                    try
                    {
                        SqliteHelper.Instance.Update(new Product { Id = product.Id, EnableFlag = 1 });
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }

                    // Only the successfully re-enabled product leaves the list; on failure it
                    // stays and an error is shown.
                    _observedProductList.Remove(product);

                    if (_observedProductList.Count <= 0)
                    {
                        // Queued at ApplicationIdle priority, so closing happens after this
                        // method's finally block has run and pending UI work is done.
                        Dispatcher.BeginInvoke(new Action(DoClose), DispatcherPriority.ApplicationIdle);
                    }
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnShowProduct = false;
            }
        }
    }
}
