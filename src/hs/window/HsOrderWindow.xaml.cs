/*
 * Shows one settled SupplyBalance through an HsOrderModel bound to the main panel and the product
 * list, and lets the user void or print it. ShowDialog puts a ShadeWindow between the caller and
 * this window, and DoClose relies on that chain to reach the caller. Voiding checks two
 * permissions and asks for a description in a confirmation window. It then sends a delete request
 * on a worker thread. If the request succeeds, or the server reports the order as already voided,
 * the list window drops the balance and this window closes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.hs.model;
using NordeTec.main.window;
using NordeTec.print.utils;
using NordeTec.supply.model;

namespace NordeTec.hs.window
{
    ///<summary>
    /// 代销核算单窗口：查看、作废、打印
    /// </summary>
    public partial class HsOrderWindow
    {
        private readonly HsOrderModel _hsOrderModel;
        private readonly HsOrderListWindow _hsOrderListWindow;
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Makes a second void request do nothing while one is running. The finally block resets
        /// it.
        /// </summary>
        private volatile bool _isOnZf = false;

        public HsOrderWindow(Window owner, SupplyBalance supplyBalance)
        {
            InitializeComponent();
            Owner = owner;
            // Read before ShowDialog replaces Owner with the shade, so it still refers to the
            // caller. It is null when the caller is not an HsOrderListWindow.
            _hsOrderListWindow = owner as HsOrderListWindow;
            _hsOrderModel = new HsOrderModel(supplyBalance);
            ProductListBox.ItemsSource = _hsOrderModel.ObservedOverviewProducts;
            MainPanel.DataContext = _hsOrderModel;

            // Width is 65% of the primary screen, centred. Height is the screen height minus ten
            // BasicWidth units, with the top five units down. Example: a 1920-wide screen gives
            // Width 1248 and Left 336.
            var basicWidth = (double)Application.Current.Resources["BasicWidth"];
            Width = SystemParameters.PrimaryScreenWidth * 0.65;
            Height = SystemParameters.PrimaryScreenHeight - basicWidth * 10;
            Top = basicWidth * 5;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
        }

        /// <summary>
        /// 遮罩窗口在原来的 Owner 和本窗口之间
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            // Assumes ShowDialog has already made the shade the Owner. It activates the original
            // caller, then closes this window, then the shade.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads the live keyboard state instead of e.Key.
            if (Keyboard.IsKeyDown(Key.Escape)) DoClose();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void Zf_OnClick(object sender, RoutedEventArgs e)
        {
            if (!PermissionEnum.Check(PermissionEnum.DxHs, this, true)) return;
            if (!PermissionEnum.Check(PermissionEnum.Zf, this, true)) return;
            var confirmWindow = new ConfirmWithDescriptionWindow("确认作废核算单据吗？", this);
            // The description typed in the confirmation window is passed to DoZf when the user
            // submits.
            confirmWindow.SubmitButtonClick += desc => { DoZf(desc); };
            confirmWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            if (_isOnZf) return;
            _isOnZf = true;
            var isSuccess = false;
            try
            {
                var postSupplyBalance = new PostSupplyBalance
                {
                    Id = _hsOrderModel.SupplyBalance.Id,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // Runs the HTTP call off the UI thread so the loading window stays responsive. The
                // code after await runs back on the UI thread.
                var result = await Task.Run(() => ByHttpClient.Delete<SupplyBalance>("/tenant/supply-balances", postSupplyBalance));
                LoadingWindow.Current.Hide();
                // "1" is the success code checked after every request in these windows.
                if (result.Code == "1")
                {
                    isSuccess = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0d);
                }
                else
                {
                    // 单据已作废 (state 0)：同样从列表中移除并关闭
                    if (result.Code == "sync.000001" && result.Others != null && result.Others.ContainsKey("state") && Convert.ToString(result.Others["state"]) == "0") isSuccess = true;
                    // The server's error message is still shown when the order counts as already
                    // voided.
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // Hiding again here covers an exception thrown by the request. Hiding twice on the
                // normal path is harmless for the flow shown.
                LoadingWindow.Current.Hide();
                if (isSuccess)
                {
                    // Runs only when isSuccess was set. The list window is updated before this
                    // window and its shade close.
                    if (_hsOrderListWindow != null) _hsOrderListWindow.RemoveAndReload(_hsOrderModel.SupplyBalance);
                    DoClose();
                }
                _isOnZf = false;
            }
        }

        /// <summary>
        /// 打印：货款余额为单据核算后的余额
        /// </summary>
        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            if (!PrintUtils.CanPrint(this)) return;
            // The balance printed is BalanceAfter; a null value prints as 0.
            PrintUtils.PrintSupplyBalance(_hsOrderModel.SupplyBalance, _hsOrderModel.SupplyBalance.BalanceAfter.GetValueOrDefault(), false);
        }
    }
}
