/*
 * Shows one supply balance as a printable slip, lets the user print it, and lets the user void it.
 * The constructor fills every text field from the balance and the cached tenant info, and sizes
 * the window from the BasicFontSize resource. ShowDialog places a ShadeWindow between the real
 * owner and this dialog, and DoClose relies on that chain to close both windows. Voiding goes from
 * permission checks to a confirm dialog, then to an off-thread delete request. When that request
 * counts as done, the owner list is refreshed and the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.main.window;
using NordeTec.supply.model;
using NordeTec.supply.service;
using NordeTec.confirm.window;
using NordeTec.print.utils;

namespace NordeTec.supply.window {
    public partial class SupplierTkOrderWindow {
        private readonly SupplyBalance _supplyBalance;
        /// <summary>
        /// Kept apart from Owner because ShowDialog swaps Owner to the shade window, and the void
        /// path still needs the real owner to decide which list to refresh.
        /// </summary>
        private readonly Window _owner;
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Guards against a second void request while one is in flight; it is cleared in the
        /// finally block on every path.
        /// </summary>
        private volatile bool _isOnZf = false;

        public SupplierTkOrderWindow(Window owner, SupplyBalance supplyBalance) {
            InitializeComponent();
            Owner = _owner = owner;
            // Width and height scale with the font size, so 14 gives a 700 by 287 window; the
            // resource must be a double or the cast throws.
            var d = (double) Application.Current.Resources["BasicFontSize"];
            Width = d*50;
            _supplyBalance = supplyBalance;
            Tenant.Text = TenantInfoCache.TenantInfo.TenantName+"(平账单)";
            TelPhone.Text = "电话:" + TenantInfoCache.TenantInfo.TelPhone;
            Address.Text = "地址:" + TenantInfoCache.TenantInfo.Address;
            Vip.Text = "货主:" + supplyBalance.SupplierName;
            MobilePhone.Text = "手机:" + supplyBalance.SupplierMobilePhone;
            CreatedTime.Text = "录入:" + supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            Employee.Text = "职员:" + supplyBalance.EmployeeName;
            Order.Text = "单号:" + supplyBalance.BalanceCode;
            Now.Text = "打印:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");
            // A null PayMoney counts as 0 and a negative one is shown as positive, so -12.5 is
            // rounded to two decimals; the uppercase amount is built from the same string.
            var s = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(supplyBalance.PayMoney ?? 0), 2);
            Money.Text = "￥" + s;
            Money2.Text = Dx.MoneyToUpper(s);
            PayMode.Text = supplyBalance.ZFFS;
            Description.Text = "备注:" + supplyBalance.Description;
            Height = d * 20.5;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e) {
            DoClose();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private void DoZf(object sender, RoutedEventArgs e) {
            // The second permission is checked only if the first one passes.
            if (!PermissionEnum.Check(PermissionEnum.SupplierJs, this, true) || !PermissionEnum.Check(PermissionEnum.Zf, this, true)) return;
            var window = new ConfirmWithDescriptionWindow("确认作废平账单据吗？", this);
            window.SubmitButtonClick += (desc) => {
                DoZf(desc);
            };
            window.ShowDialog();
        }
        private async void DoZf(string desc) {
            var b = false;
            // A call made while a request is running returns at once and does nothing.
            if (_isOnZf) return;
            _isOnZf = true;
            try {
                var postSupplyBalance = new PostSupplyBalance {
                    Id = _supplyBalance.Id, 
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // Task.Run keeps the HTTP call off the UI thread.
                var t = System.Threading.Tasks.Task.Run(() => ByHttpClient.Delete<SupplyBalance>(
                    "/tenant/supply-balances", 
                    postSupplyBalance));
                var result = await t;
                LoadingWindow.Current.Hide();
                if (result.Code == "1") {
                    b = true;
                    new MessageWindow("作废成功！",false,false,this,MessageType.Success).ShowDialog();
                } else {
                    // For this code, a "state" entry that parses to 0 still counts as done; a
                    // value that can't be parsed is logged and leaves it not done, and the error
                    // message is shown either way.
                    if (result.Code == "sync.000001") {
                        if (result.Others!=null&&result.Others.ContainsKey("state")) {
                            var o = result.Others["state"];
                            try {
                                var action = Convert.ToInt32(Convert.ToString(o));
                                if (action == 0) b = true;
                            } catch (Exception ex) {
                                App.log.Error(ex.Message);
                                App.log.Error(ex.StackTrace);
                            }
                        }
                    }
                    ByHttpClient.HandleErrorMessage(result,this);
                }
            } finally {
                // Also hides the loading window if anything before the earlier Hide call throws.
                LoadingWindow.Current.Hide();
                if (b) {
                    // Owners of other types are not refreshed, but the window still closes.
                    if (_owner is SupplierRechargeOrderListWindow window) (window).RemoveCurrentAndReload(_supplyBalance);
                    else if (_owner is SupplierOrderWindow window1) (window1).Reload();
                    else if (_owner is SupplierDzWindowOld window2) (window2).Reload();
                    ButtonClose_OnClick(null,null);
                }
                _isOnZf = false;
            }
        }

        private void DoPrint(object sender, RoutedEventArgs e) {
            if (_supplyBalance == null) return;
            if (!PrintUtils.CanPrint(this)) return;
            // The supplier's account balance is fetched synchronously at print time.
            PrintUtils.PrintSupplierJs(_supplyBalance,SupplierService.SelectAccountBalance(_supplyBalance.SupplierId), false);
        }

        /// <summary>
        /// Hides the base method, so the shade setup only happens when the call goes through this
        /// type.
        /// </summary>
        public new void ShowDialog() {
            _shadeWindow = new ShadeWindow {Owner = Owner};
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose() {
            // Assumes Owner is the shade window, so Owner.Owner is the original window; it is
            // activated first, and the shade is closed after this window.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void TkOrderWindow_OnLoaded(object sender, RoutedEventArgs e) {
        }
    }
}
