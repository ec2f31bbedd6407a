/*
 * Dialog that edits one product's sale mode and its by-weight and per-piece prices. The
 * constructor fills the radio buttons and text boxes from the product. ShowDialog places a
 * ShadeWindow between the caller and this dialog, and DoClose later closes that shade as well.
 * Confirm_Click checks the price for the chosen mode and sends a PATCH to /tenant/products/batch
 * on a worker thread. On success it writes the values to the local SQLite store and to the shared
 * Product object, then closes. Enter and Escape trigger confirm and close.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.main.window;
using NordeTec.product.model;
using NordeTec.result;
using NordeTec.sale.model;

namespace NordeTec.product.window
{
    /// <summary>
    /// 售价设置：修改商品的销售方式和售价
    /// </summary>
    public partial class SalePriceSettingWindow
    {
        private readonly Product _product;

        // 操作锁，防止重复提交
        private volatile bool _isOnSubmit = false;

        // 遮罩窗口
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// 第三个参数：售卖弹窗传 false，本窗口不使用
        /// </summary>
        public SalePriceSettingWindow(Window owner, Product product, bool flag)
        {
            InitializeComponent();

            Owner = owner;

            // BasicFontSize must be stored as a double resource, or this unboxing cast throws. The
            // window scales with it: a size of 16 gives 352 by 288.
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 22;
            Height = fontSize * 18;

            _product = product;
            TitleTextBlock.Text = "售价设置：" + product.ProductName;
            // A null or false IsSaleByWeight selects the per-piece option, so exactly one radio
            // button starts checked.
            WeightRadioButton.IsChecked = product.IsSaleByWeight == true;
            PackageRadioButton.IsChecked = product.IsSaleByWeight != true;
            // A missing or zero price leaves the box empty instead of showing 0. Any other price
            // is formatted with the 0.## pattern.
            WeightPriceTextBox.Text = product.WeightPrice.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(product.WeightPrice, "0.##");
            PackagePriceTextBox.Text = product.PackagePrice.GetValueOrDefault() == 0 ? "" : MathCalculateUtil.ToString(product.PackagePrice, "0.##");
        }

        /// <summary>
        /// 显示窗体 (遮罩在所有者之上)
        /// </summary>
        public new void ShowDialog()
        {
            // The shade is owned by the original owner and then becomes this window's owner.
            // DoClose relies on this swap: its Owner is the shade, and Owner.Owner is the window
            // that opened the dialog.
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// 确定：提交后台，成功后更新本地商品和首页商品块
        /// </summary>
        private async void Confirm_Click(object sender, RoutedEventArgs e)
        {
            var isByWeight = WeightRadioButton.IsChecked == true;
            var weightPrice = ReadPrice(WeightPriceTextBox);
            var packagePrice = ReadPrice(PackagePriceTextBox);
            // Only the price for the selected mode is required; the other may stay empty and is
            // sent as null. A blank or unparsable box reads as null, which counts as 0 here and
            // fails the check.
            if ((isByWeight ? weightPrice : packagePrice).GetValueOrDefault() <= 0)
            {
                new MessageWindow(isByWeight ? "请填写称重价！" : "请填写按件价！", false, false, this, MessageType.Info).ShowDialog(false, true);
                (isByWeight ? WeightPriceTextBox : PackagePriceTextBox).Focus();
                return;
            }

            // The check comes after validation, so an invalid attempt never takes the lock. A
            // repeated Enter press during the await returns here.
            if (_isOnSubmit) return;
            _isOnSubmit = true;
            try
            {
                var saleMode = isByWeight ? 1 : 2;
                var postProduct = new List<PostProduct>
                {
                    new PostProduct
                    {
                        Id = _product.Id,
                        SaleMode = saleMode,
                        WeightPrice = weightPrice,
                        PackagePrice = packagePrice
                    }
                };

                LoadingWindow.Current.Show(this);
                // The blocking HTTP call runs on a worker thread. The await resumes on the UI
                // thread, so the control and product updates below may touch WPF objects.
                Result<int> result = await Task.Run(() => ByHttpClient.Patch<int>("/tenant/products/batch", postProduct, null));
                LoadingWindow.Current.Hide();

                // Only code "1" counts as success. Any other code is reported through
                // HandleErrorMessage, and the dialog stays open.
                if (result.Code == "1")
                {
                    try
                    {
                        // A new Product with only these fields set is passed to Update. A local
                        // failure is only logged, so the in-memory update and the close still
                        // happen.
                        SqliteHelper.Instance.Update(new Product { Id = _product.Id, SaleMode = saleMode, WeightPrice = weightPrice, PackagePrice = packagePrice });
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }

                    // 商品块绑定的是同一个商品对象，售价显示随之刷新
                    if (weightPrice != null) _product.WeightPrice = weightPrice;
                    // A null price keeps the in-memory value unchanged.
                    if (packagePrice != null) _product.PackagePrice = packagePrice;
                    _product.SaleMode = saleMode;
                    DoClose();
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // Hides the loading window again in case the request threw before the first Hide,
                // and releases the lock on every path.
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
            }
        }

        /// <summary>
        /// 读取价格：空为 null，最高 9999.99
        /// </summary>
        private static decimal? ReadPrice(TextBox textBox)
        {
            decimal price;
            // The parse uses the invariant culture, so a dot is the decimal separator. Text that
            // fails to parse gives null.
            if (!decimal.TryParse(InputCheck.MakeDecimalValue(textBox.Text), NumberStyles.Number, CultureInfo.InvariantCulture, out price))
            {
                return null;
            }
            // Rounds to two places, then caps the value: 12345 becomes 9999.99.
            return Math.Min(MathCalculateUtil.Round(price, 2), (decimal)9999.99);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// 关闭本身及遮罩
        /// </summary>
        private void DoClose()
        {
            // Owner is the shade here, so its own owner, the window that opened the dialog, is
            // activated before both windows close.
            Owner.Owner?.Activate();

            Close();

            // Closes the shade created in ShowDialog.
            Owner.Close();
        }

        /// <summary>
        /// 拖动窗体
        /// </summary>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Moves the window while the mouse is held on the header.
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard state is polled instead of reading e.Key. Confirm_Click ignores its null
            // sender and arguments, and its own lock stops repeated submits.
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                Confirm_Click(null, null);
            }
            else if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }
    }
}
