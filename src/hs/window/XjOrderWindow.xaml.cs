/*
 * Shows a single supply balance in a modal window and lets the user void it or print it. The
 * constructor wraps the balance in an HsOrderModel that feeds the product list and panel bindings.
 * ShowDialog places a ShadeWindow between the original owner and this window, and DoClose relies
 * on that chain to close both. Voiding is checked in Zf_OnClick, confirmed with a description,
 * then sent by DoZf on a background task. On success, the owning list window (if any) drops and
 * reloads the record before the window closes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NordeTec.common.byenum;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.hs.model;
using NordeTec.main.window;
using NordeTec.result;
using NordeTec.print.utils;
using NordeTec.supply.model;
using NordeTec.app;
using NordeTec.common;

namespace NordeTec.hs.window
{
    ///<summary>
    /// 对单窗口
    /// </summary>
    public partial class XjOrderWindow
    {
        private readonly HsOrderModel _xjOrderModel;
        /// <summary>
        /// Null when the owner is not an XjOrderListWindow; a successful void then closes the
        /// window without refreshing any list.
        /// </summary>
        private readonly XjOrderListWindow _xjOrderListWindow;
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Re-entry guard so a second submit is ignored while a void request is in flight; the
        /// finally block in DoZf clears it.
        /// </summary>
        private volatile bool _isOnZf = false;

        public XjOrderWindow(Window owner, SupplyBalance supplyBalance)
        {
            InitializeComponent();
            Owner = owner;
            _xjOrderListWindow = owner as XjOrderListWindow;
            _xjOrderModel = new HsOrderModel(supplyBalance);
            ProductListBox.ItemsSource = _xjOrderModel.ObservedOverviewProducts;
            MainPanel.DataContext = _xjOrderModel;

            var basicWidth = (double)Application.Current.Resources["BasicWidth"];
            // Width is 65% of the screen, and height leaves a margin of five BasicWidth at top and
            // bottom; e.g. BasicWidth 10 on a 1080-pixel screen gives height 980 and top 50.
            Width = SystemParameters.PrimaryScreenWidth * 0.65;
            Height = SystemParameters.PrimaryScreenHeight - basicWidth * 10;
            Top = basicWidth * 5;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
        }

        /// <summary>
        /// Hides rather than overrides the base method, so the shade is only inserted when called
        /// through an XjOrderWindow reference.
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
            // Owner is the shade set in ShowDialog and Owner.Owner the original window, which is
            // activated before this window and the shade close.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads the live keyboard state rather than e.Key, so Escape held during any key press
            // also closes.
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
            if (_xjOrderModel == null) return;
            var supplyBatcState = _xjOrderModel.SupplyBalance.SupplyBatchState;
            // A batch state of 2 blocks voiding before any permission check or confirmation.
            if (supplyBatcState != null && supplyBatcState == 2)
            {
                new MessageWindow("该批次已核算！", false, false, this, MessageType.Info).ShowDialog(false, true, 0d);
                return;
            }
            // Both permissions are required, checked in this order.
            if (!PermissionEnum.Check(PermissionEnum.DxXj, this, true)) return;
            if (!PermissionEnum.Check(PermissionEnum.Zf, this, true)) return;
            var confirmWindow = new ConfirmWithDescriptionWindow("确认作废下架单据吗？", this);
            confirmWindow.SubmitButtonClick += desc => { DoZf(desc); };
            confirmWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            var isSuccess = false;
            if (_isOnZf) return;
            _isOnZf = true;
            try
            {
                var postSupplyBalance = new PostSupplyBalance
                {
                    Id = _xjOrderModel.SupplyBalance.Id,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // The DELETE runs off the UI thread so the loading window stays responsive.
                var result = await Task.Run(() => ByHttpClient.Delete<SupplyBalance>("/tenant/supply-balances", postSupplyBalance));
                LoadingWindow.Current.Hide();

                if (result.Code == "1")
                {
                    isSuccess = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0d);
                }
                else
                {
                    //分布式系统错误码
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            var state = result.Others["state"];
                            try
                            {
                                // Converts through a string; a non-numeric or out-of-byte-range
                                // value throws, is logged, and leaves isSuccess false.
                                var convertToByte = Convert.ToByte(Convert.ToString(state));
                                //该单被退,可以作废
                                if (convertToByte == OrderStateEnum.Rejected.Code)
                                {
                                    isSuccess = true;
                                }
                            }
                            catch (Exception e)
                            {
                                App.log.Error(e.Message);
                                App.log.Error(e.StackTrace);
                            }
                        }
                    }

                    // Runs for every non-success code, even when a Rejected state has already set
                    // isSuccess.
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // Hides again because an exception before the first Hide would otherwise leave the
                // loading window shown.
                LoadingWindow.Current.Hide();
                if (isSuccess)
                {
                    if(_xjOrderListWindow != null) _xjOrderListWindow.RemoveAndReload(_xjOrderModel.SupplyBalance);
                    DoClose();
                }
                _isOnZf = false;
            }
        }

        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            if (!PrintUtils.CanPrint(this)) return;
            PrintUtils.PrintSupplyXj(_xjOrderModel.SupplyBalance);
        }
    }
}
