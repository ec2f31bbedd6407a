/*
 * Shows a read-only supplier settlement slip built from a SupplyBalance and tenant cache values,
 * and lets the user void or print it. Voiding goes through a confirmation dialog whose submit
 * calls the async DoZf(string), which sends an HTTP delete on a worker thread, then refreshes
 * whichever known owner window opened the slip and closes. The custom ShowDialog puts a
 * ShadeWindow between the real owner and this window. DoClose depends on that: it reactivates the
 * owner's owner and closes the shade too.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.main.window;
using NordeTec.print.utils;
using NordeTec.result;
using NordeTec.supply.model;
using NordeTec.supply.service;

namespace NordeTec.supply.window
{
    /// <summary>
    /// SupplierJsOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplierJsOrderWindow : Window
    {
        private readonly SupplyBalance _supplyBalance;
        /// <summary>
        /// Null unless the owner is a SupplierRechargeOrderListWindow. That case is checked first
        /// when choosing how to refresh after a void.
        /// </summary>
        private readonly SupplierRechargeOrderListWindow _supplierRechargeOrderListWindow;

        /// <summary>
        /// Guards against overlapping void requests. Only DoZf(string) writes it.
        /// </summary>
        private volatile bool _isOnZf = false;

        private readonly Window _owner;

        /// <summary>
        /// Stays null until the custom ShowDialog runs.
        /// </summary>
        private ShadeWindow _shadeWindow;

        public SupplierJsOrderWindow(Window owner, SupplyBalance supplyBalance)
        {
            InitializeComponent();

            Owner = _owner = owner;
            _supplierRechargeOrderListWindow = owner as SupplierRechargeOrderListWindow;

            double basicFontSize = (double)Application.Current.Resources["BasicFontSize"];

            // Size scales with the shared font-size resource. For example, a BasicFontSize of 14
            // gives 700 by 287.
            Width = basicFontSize * 50;
            Height = basicFontSize * 20.5;

            _supplyBalance = supplyBalance;

            Tenant.Text = TenantInfoCache.TenantInfo.TenantName + "(结算单)";
            TelPhone.Text = "电话:" + TenantInfoCache.TenantInfo.TelPhone;
            Address.Text = "地址:" + TenantInfoCache.TenantInfo.Address;
            Supplier.Text = "货主:" + supplyBalance.SupplierName;
            MobilePhone.Text = "手机:" + supplyBalance.SupplierMobilePhone;
            // A null RecordedTime falls back to DateTime's default value rather than throwing.
            CreatedTime.Text = "录入:" + supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            Employee.Text = "职员:" + supplyBalance.EmployeeName;
            Order.Text = "单号:" + supplyBalance.BalanceCode;
            Now.Text = "打印:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");

            // Null amounts count as zero. The same two-decimal string feeds both the symbol
            // display and the uppercase conversion, so both forms always agree.
            string jsje = MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.PayMoney.GetValueOrDefault(), 2);
            string yhje = MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.PayDiscountMoney.GetValueOrDefault(), 2);
            Jsje.Text = "￥" + jsje;
            DxJsje.Text = Dx.MoneyToUpper(jsje);
            Yhje.Text = "￥" + yhje;
            DxYhje.Text = Dx.MoneyToUpper(yhje);
            PayMode.Text = supplyBalance.ZFFS;
            // Only when IsBd is set does a month-day prefix from CreatedTime come before the
            // description.
            Description.Text = "备注:" + (supplyBalance.IsBd ? "(结:" + supplyBalance.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "") + supplyBalance.Description;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void DoZf(object sender, RoutedEventArgs e)
        {
            if (_supplyBalance == null)
            {
                return;
            }

            // Both the settlement permission and the void permission must pass. The first failing
            // check stops the void before any dialog opens.
            if (!PermissionEnum.Check(PermissionEnum.SupplierJs, this, true) ||
               !PermissionEnum.Check(PermissionEnum.Zf, this, true))
            {
                return;
            }

            var confirmWindow = new ConfirmWithDescriptionWindow("确认作废结算单据吗？", this);
            // The handler starts the async void without awaiting it, so the confirmation window
            // returns while the request is still running.
            confirmWindow.SubmitButtonClick += desc =>
            {
                DoZf(desc);
            };
            confirmWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            bool reload = false;
            // A second submit that arrives while the flag is set returns at once, before the
            // try; the finally block clears the flag once the first submit ends.
            if (_isOnZf)
            {
                return;
            }
            _isOnZf = true;
            try
            {
                var postSupplyBalance = new PostSupplyBalance
                {
                    Id = _supplyBalance.Id, Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // The delete runs on a worker thread so the UI stays responsive. Execution then
                // resumes on the UI thread to update windows.
                Result<SupplyBalance> result = await Task.Run(() =>
                    ByHttpClient.Delete<SupplyBalance>("/tenant/supply-balances", postSupplyBalance, null, true));
                // The loading window is hidden here and again in finally, so it also disappears if
                // the request throws.
                LoadingWindow.Current.Hide();
                // Only the code "1" counts as success.
                if (result.Code == "1")
                {
                    reload = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                }
                else
                {
                    //失败的情况，判断同步标志位是否成功
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            object stateObj = result.Others["state"];
                            try
                            {
                                // Parsing goes through a string. A non-numeric state throws, gets
                                // logged, and leaves reload false.
                                int state = Convert.ToInt32(Convert.ToString(stateObj));
                                //服务器处理失败
                                if (state == 0)
                                {
                                    reload = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.Message);
                                App.log.Error(ex.StackTrace);
                            }
                        }
                    }
                    // Every failure, including the sync case, is also passed to the shared error
                    // handler.
                    ByHttpClient.HandleErrorMessage(result, this, false);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                if (reload)
                {
                    // Refresh targets are tried in order: recharge list, order window, old
                    // reconciliation window. Any other owner gets no refresh.
                    if (_supplierRechargeOrderListWindow != null)
                        _supplierRechargeOrderListWindow.RemoveCurrentAndReload(_supplyBalance);
                    else if (_owner is SupplierOrderWindow)
                        ((SupplierOrderWindow)_owner).Reload();
                    else
                    {
                        var window = _owner as SupplierDzWindowOld;
                        if (window != null) window.Reload();
                    }
                    // Closing this window also closes the shade window.
                    ButtonClose_OnClick(null, null);
                }
                _isOnZf = false;
            }
        }

        private void DoPrint(object sender, RoutedEventArgs e)
        {
            if (_supplyBalance == null)
            {
                return;
            }

            if (!PrintUtils.CanPrint(this))
            {
                return;
            }
            // The supplier's account balance is looked up synchronously at print time.
            PrintUtils.PrintSupplierJs(_supplyBalance, SupplierService.SelectAccountBalance(_supplyBalance.SupplierId), false);
        }

        public new void ShowDialog()
        {
            // The shade is owned by the original owner and this window by the shade. The modal
            // slip therefore sits above the shade.
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            // Owner is the shade only if the custom ShowDialog was used. Owner.Owner is then the
            // original window.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void SupplierJsOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
