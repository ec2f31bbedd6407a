/*
 * Collects a counted quantity for one inventory product in a modal popup shown over a shade
 * window. The product is bound to the panel. Confirming by button or Enter checks the entered
 * count, stores it in AfterCount and passes the product to the caller's confirm callback. Every
 * way of closing goes through DoClose, which closes the popup and the shade and then runs the
 * close callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.confirm.window;
using NordeTec.inventory.model;
using NordeTec.main.window;

namespace NordeTec.confirm.window
{
    /// <summary>
    /// InventoryProductPopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryProductPopupWindow : Window
    {
        /// <summary>
        /// 关闭按钮委托
        /// </summary>
        public delegate void CloseClickEvent();

        /// <summary>
        /// 关闭按钮事件
        /// </summary>
        private CloseClickEvent CloseClick;

        /// <summary>
        /// 确认按钮委托
        /// </summary>
        public delegate void ConfirmClickEvent(InventoryProduct inventoryProduct);

        /// <summary>
        /// 确认按钮事件
        /// </summary>
        private ConfirmClickEvent ConfirmClick;

        /// <summary>
        /// 盘点对象
        /// </summary>
        private readonly InventoryProduct _inventoryProduct;

        /// <summary>
        /// 遮罩层
        /// </summary>
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// 盘点弹窗
        /// </summary>
        /// <param name="inventoryProduct"></param>
        /// <param name="owner"></param>
        /// <param name="confirmClick"></param>
        /// <param name="closeClick"></param>
        public InventoryProductPopupWindow(InventoryProduct inventoryProduct, Window owner, ConfirmClickEvent confirmClick, CloseClickEvent closeClick)
        {
            this.InitializeComponent();
            this.Owner = owner;
            // Size scales with the BasicFontSize resource; a value of 16 gives a 336 by 184
            // window.
            double basicFont = (double)Application.Current.Resources["BasicFontSize"];
            this.Width = basicFont * 21;
            this.Height = basicFont * 11.5;
            MainPanel.DataContext = inventoryProduct;
            _inventoryProduct = inventoryProduct;
            // Either callback may be null; each is checked before it is invoked.
            ConfirmClick += confirmClick;
            CloseClick += closeClick;
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(InventoryCountTextBox.Text))
            {
                var messageWindow = new MessageWindow("请填写盘点数量！", false, false, this.Owner, MessageType.Info);
                messageWindow.ShowDialog(false, true);
                InventoryCountTextBox.Focus();
            }
            else
            {
                // A count equal to BeforeCount is rejected, with a missing BeforeCount treated as
                // 0. For example, typing 0 against an empty stock value is refused.
                var inventoryCount = Convert.ToDecimal(InventoryCountTextBox.Text);
                if (inventoryCount == _inventoryProduct.BeforeCount.GetValueOrDefault())
                {
                    var messageWindow = new MessageWindow("盘点数量和库存数量不能相同！", false, false, this.Owner, MessageType.Info);
                    messageWindow.ShowDialog(false, true);
                    InventoryCountTextBox.Focus();
                }
                else
                {
                    _inventoryProduct.AfterCount = inventoryCount;
                    if (ConfirmClick != null) ConfirmClick(_inventoryProduct);
                    // DoClose runs next, so the close callback also fires after a confirmed count,
                    // following the confirm callback.
                    DoClose();
                }
            }
        }

        /// <summary>
        /// Blocks in base.ShowDialog until the popup closes. The shade becomes the owner so that
        /// DoClose can close it as well.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow();
            _shadeWindow.Owner = this.Owner;
            _shadeWindow.Show();
            this.Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            var parentWindwo = this.Owner.Owner;
            if (parentWindwo != null)
            {
                parentWindwo.Activate();
            }
            this.Close();
            this.Owner.Close();
            if (CloseClick != null) CloseClick();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return anywhere in the window triggers the same validation and confirm as the right
            // button.
            if (Keyboard.IsKeyDown(Key.Return))
            {
                RightButton_Click(null, null);
            }
        }

        private void InventoryProductPopupWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            InventoryCountTextBox.Focus();
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the query handled without setting CanExecute leaves the bound command
            // disabled in this window.
            e.Handled = true;
        }
    }
}
