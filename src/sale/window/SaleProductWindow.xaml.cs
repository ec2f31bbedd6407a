/*
 * Edits the count, weight and price of one cart product in a modal dialog and hands the result
 * back through callbacks. The constructor sizes and places the window, binds a
 * SaleProductWindowModel built from the cart product and tenant config, and hides or moves fields
 * according to the sale mode. ShowDialog places a ShadeWindow between the caller's owner and this
 * dialog, and DoClose relies on that when it closes both. On confirm, the inputs are validated, an
 * optional low-stock prompt runs, and the values are written into the CartProduct and its Product.
 * The confirm callback then fires, followed by the close callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.common.byenum;
using NordeTec.confirm.window;
using NordeTec.main.window;
using NordeTec.product.model;
using NordeTec.product.window;
using NordeTec.sale.model;

namespace NordeTec.sale.window
{
    public partial class SaleProductWindow
    {
        /// <summary>
        /// Raised once per successful confirm, with the same CartProduct instance that was passed
        /// in, after its values have been written.
        /// </summary>
        public delegate void ConfirmClickEvent(CartProduct cartProduct);

        /// <summary>
        /// Raised at the end of every DoClose, whether it is reached by confirm, cancel, Escape or
        /// the price-settings button.
        /// </summary>
        public delegate void CloseClickEvent();

        private readonly ConfirmClickEvent _confirmClick;
        private readonly CloseClickEvent _closeClick;
        private readonly SaleProductWindowModel _saleProductWindowModel;
        private readonly CartProduct _cartProduct;
        private readonly bool _allowResetPrice;
        private readonly SaleTenantConfig _saleTenantConfig;
        /// <summary>
        /// Created by ShowDialog; until then Owner is still the window passed to the constructor.
        /// </summary>
        private ShadeWindow _shadeWindow;

        public SaleProductWindow(Window owner, CartProduct cartProduct, SaleTenantConfig saleTenantConfig, bool allowResetPrice, ConfirmClickEvent confirmClickEvent, CloseClickEvent closeClickEvent)
        {
            // Only these three are required; a null closeClickEvent is accepted and simply never
            // raised.
            if (null == confirmClickEvent || null == owner || null == cartProduct)
            {
                throw new Exception("缺少必要的参数！");
            }
            InitializeComponent();

            Owner = owner;

            // Size scales with the app-wide BasicFontSize resource, which must be a double or the
            // cast throws; with a value of 16 the window is 720 by 352.
            var basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = basicFontSize * 45;
            Height = basicFontSize * 22;

            // Centred horizontally within the left 78% of the primary screen: with a 1920-wide
            // screen and a 720-wide window, Left = (1497.6 - 720) / 2 = 388.8. Vertically it is
            // centred on the full screen height.
            Left = (SystemParameters.PrimaryScreenWidth * 0.78 - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;

            _confirmClick += confirmClickEvent;
            if (null != closeClickEvent) _closeClick += closeClickEvent;
            _cartProduct = cartProduct;
            _allowResetPrice = allowResetPrice;
            // The model is the binding source for the whole panel and is read back on confirm, so
            // it is also kept in a field.
            MainPanel.DataContext = _saleProductWindowModel = new SaleProductWindowModel(cartProduct, saleTenantConfig);
            _saleTenantConfig = saleTenantConfig;
            // The three supplier controls are hidden only when YhMoney is 0 and either AllowPreYh
            // is off or the item is in back-sale mode; an existing nonzero YhMoney always keeps
            // them visible.
            if (cartProduct.YhMoney == 0 && (!saleTenantConfig.AllowPreYh || cartProduct.IsBackSaleMode))
            {
                SupplierYhMoney.Visibility = Visibility.Collapsed;
                SupplierYhPanel.Visibility = Visibility.Collapsed;
                SupplierMlPanel.Visibility = Visibility.Collapsed;
            }

            // For products sold by package, the price label and box move to grid row 3.
            if (cartProduct.Product.IsSaleByPackage == true)
            {
                PriceTitle.SetValue(Grid.RowProperty, 3);
                ProductPriceTextBox.SetValue(Grid.RowProperty, 3);
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and each failure shows a message, focuses the offending box
        /// and returns without touching the cart product. The order is count (only when
        /// IsSupplyByPackage), then weight (only when IsSaleByWeight), then price for every
        /// product. The AsString checks catch an empty box, and the numeric checks catch zero or
        /// negative values.
        /// </summary>
        private void Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            if (_cartProduct.Product.IsSupplyByPackage == true)
            {
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductCountAsString))
                {
                    new MessageWindow("请填写件数！", false, false, this).ShowDialog();
                    ProductCountTextBox.Focus();
                    return;
                }

                if (_saleProductWindowModel.ProductCount <= 0)
                {
                    new MessageWindow("件数不能为0！", false, false, this).ShowDialog();
                    ProductCountTextBox.Focus();
                    return;
                }
            }
            if (_cartProduct.Product.IsSaleByWeight == true)
            {
                if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductWeightAsString))
                {
                    new MessageWindow("请填写过称重量！", false, false, this).ShowDialog();
                    ProductWeightTextBox.Focus();
                    return;
                }
                if (_saleProductWindowModel.ProductWeight <= 0)
                {
                    new MessageWindow("过称重量不能为0！", false, false, this).ShowDialog();
                    ProductWeightTextBox.Focus();
                    return;
                }
            }
            if (string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductPriceAsString))
            {
                new MessageWindow("请填写价格！", false, false, this).ShowDialog();
                ProductPriceTextBox.Focus();
                return;
            }
            if (_saleProductWindowModel.ProductPrice <= 0)
            {
                new MessageWindow("价格不能为0！", false, false, this).ShowDialog();
                ProductPriceTextBox.Focus();
                return;
            }
            if (_saleTenantConfig.NegativePrompt)
            {
                var isConfirmed = false;
                MessageWindow messageWindow;
                // Package products compare count against InventoryCount, and all others compare
                // weight against InventoryWeight; a missing inventory value counts as 0, so any
                // positive entry exceeds it. Neither branch runs for returns or once
                // IsNegativeConfirmed is set. The weight branch also skips an empty weight box,
                // because weight was validated only for IsSaleByWeight products.
                if (_cartProduct.Product.IsSupplyByPackage == true)
                {
                    if (!_cartProduct.IsBackSaleMode //是件商品 非退货模式
                        && !_cartProduct.IsNegativeConfirmed
                        && _saleProductWindowModel.ProductCount > _cartProduct.Product.InventoryCount.GetValueOrDefault())
                    {
                        messageWindow = new MessageWindow("账面库存不足 是否继续？", true, false, this, MessageType.Choice);
                        // ShowDialog blocks until the choice window closes, so the flag set by
                        // this handler is read only after the user has answered.
                        messageWindow.ConfirmButtonClick += delegate
                        {
                            isConfirmed = true;
                        };
                        messageWindow.ShowDialog();
                        // Declining returns with the caret at the end of the count box so the user
                        // can correct it. Accepting sets IsNegativeConfirmed on the cart product,
                        // so later edits of the same item skip the question.
                        if (!isConfirmed)
                        {
                            ProductCountTextBox.SelectionStart = ProductCountTextBox.Text.Length;
                            ProductCountTextBox.Focus();
                            return;
                        }
                        _cartProduct.IsNegativeConfirmed = true;
                    }
                }
                else if (!_cartProduct.IsBackSaleMode //称重商品 非退货模式
                         && !_cartProduct.IsNegativeConfirmed
                         && !string.IsNullOrWhiteSpace(_saleProductWindowModel.ProductWeightAsString)
                         && _saleProductWindowModel.ProductWeight > _cartProduct.Product.InventoryWeight.GetValueOrDefault())
                {
                    messageWindow = new MessageWindow("账面库存不足 是否继续？", true, false, this, MessageType.Choice);
                    messageWindow.ConfirmButtonClick += delegate
                    {
                        isConfirmed = true;
                    };
                    messageWindow.ShowDialog();
                    if (!isConfirmed)
                    {
                        ProductWeightTextBox.SelectionStart = ProductWeightTextBox.Text.Length;
                        ProductWeightTextBox.Focus();
                        return;
                    }
                    _cartProduct.IsNegativeConfirmed = true;
                }
            }
            // InitValue receives every model value at once, including TotalMoney, YhMoney and
            // MlMode as computed by the model.
            _cartProduct.InitValue(_saleProductWindowModel.ProductCount, _saleProductWindowModel.ProductWeight, _saleProductWindowModel.ProductPrice, _saleProductWindowModel.TotalMoney, _saleProductWindowModel.YhMoney, _saleProductWindowModel.MlMode);
            if (_cartProduct.Product.IsSupplyByPackage == true)
            {
                // In back-sale mode the selected amount is stored negated; for example, returning
                // 3 packages gives SelectedCount -3. Weight is stored only when IsSupplyByWeight,
                // so a product that is neither gets no selected amount.
                _cartProduct.Product.SelectedCount = _cartProduct.IsBackSaleMode ? -_saleProductWindowModel.ProductCount : _saleProductWindowModel.ProductCount;
            }
            else if (_cartProduct.Product.IsSupplyByWeight == true)
            {
                _cartProduct.Product.SelectedWeight = _cartProduct.IsBackSaleMode ? -_saleProductWindowModel.ProductWeight : _saleProductWindowModel.ProductWeight;
            }
            // The confirm callback runs while this dialog is still open; DoClose then raises the
            // close callback as well.
            if (null != _confirmClick) _confirmClick(_cartProduct);
            DoClose();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void DoClose()
        {
            // After ShowDialog, Owner is the shade and Owner.Owner is the constructor's window,
            // which is activated so that focus returns there. Closing Owner removes the shade; if
            // ShowDialog never ran, Owner is the constructor's window, and that window is closed
            // instead.
            var mainWindow = Owner.Owner;
            if (null != mainWindow)
            {
                mainWindow.Activate();
            }
            Close();
            Owner.Close();
            if (null != _closeClick) _closeClick();
        }

        /// <summary>
        /// 禁止窗口操作 确认与取消时使用
        /// </summary>
        public void ShowDialog()
        {
            // Hides the base ShowDialog. The shade is shown owned by the current owner, and this
            // dialog is then re-owned by the shade, so while it is modal the chain is owner, then
            // shade, then dialog.
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the query handled while leaving CanExecute at its default of false stops
            // further routing, so the command bound here reports as unavailable.
            e.Handled = true;
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads keyboard state rather than e.Key, so the check holds for any key event that
            // arrives while Enter or Escape is held down.
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                Confirm_OnClick(null, null);
            }
            else if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Focus starts on the count box, the first field in the Enter chain below.
            ProductCountTextBox.Focus();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves through count, weight if visible, price, Ml if visible, and then
            // confirms; invisible boxes are skipped.
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                if (Equals(sender, ProductCountTextBox))
                {
                    if (ProductWeightTextBox.IsVisible)
                    {
                        ProductWeightTextBox.Focus();
                    }
                    else
                    {
                        ProductPriceTextBox.Focus();
                    }
                }
                else if (Equals(sender, ProductWeightTextBox))
                {
                    ProductPriceTextBox.Focus();
                }
                else if (Equals(sender, ProductPriceTextBox))
                {
                    if (MlTextBox.IsVisible)
                    {
                        MlTextBox.Focus();
                    }
                    else
                    {
                        Confirm_OnClick(null, null);
                    }
                }
                else if (Equals(sender, MlTextBox))
                {
                    Confirm_OnClick(null, null);
                }
                // Marking Enter handled keeps it from also reaching the window-level KeyDown
                // handler, which would otherwise confirm on every field change.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Three gates each return early: back-sale mode is refused, the caller's _allowResetPrice
        /// must be set, and the ProductPriceEdit permission check must pass.
        /// </summary>
        private void SalePriceSetting_OnClick(object sender, RoutedEventArgs e)
        {
            if (_cartProduct.IsBackSaleMode)
            {
                new MessageWindow("请至销售模式操作！", false, false, this).ShowDialog();
                return;
            }
            if (!_allowResetPrice)
            {
                new MessageWindow("请先完成当前销售操作！", false, false, this).ShowDialog();
                return;
            }
            if (!PermissionEnum.Check(PermissionEnum.ProductPriceEdit, this))
            {
                return;
            }
            // The settings window takes Owner.Owner as its owner before DoClose closes this dialog
            // and its shade, and it is then shown modally.
            var salePriceSettingWindow = new SalePriceSettingWindow(Owner.Owner, _cartProduct.Product, false);
            DoClose();//该方法会关闭销售的目标窗口（父级窗口）
            salePriceSettingWindow.ShowDialog();
        }

        private void Ml_OnClick(object sender, RoutedEventArgs e)
        {
            var mlButton = (customize.ByButton)sender;
            // A button with an empty Uid only opens the popup; a button with a Uid passes it to
            // the model's ResetMl and closes the popup.
            if (string.IsNullOrWhiteSpace(mlButton.Uid))
            {
                MlPopup.IsOpen = true;
            }
            else
            {
                _saleProductWindowModel.ResetMl(mlButton.Uid);
                MlPopup.IsOpen = false;
            }
        }

        private void Confirm_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Unlike the window handler, this reads e.Key, so only an Enter press on the confirm
            // control itself triggers confirmation.
            if (e.Key != Key.Enter) return;
            Confirm_OnClick(null, null);
        }

        private void Double_OnClick(object sender, RoutedEventArgs e)
        {
            // ProductWeightMulti2 is called only when the weight is nonzero; otherwise the click
            // does nothing.
            if (_saleProductWindowModel.ProductWeight != 0)
            {
                _saleProductWindowModel.ProductWeightMulti2();
            }
        }
    }
}
