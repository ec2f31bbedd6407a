/*
 * Shows a read-only summary of one historical credit sale, built once in the constructor from the
 * sale and the cached tenant info, and offers three actions: close, print and DoZf. DoZf runs two
 * permission checks and a confirmation dialog, then sends an HTTP delete on a background task.
 * Only a success, or a reply whose state equals the Rejected code, refreshes the original owner
 * window and closes this one. ShowDialog places a shade window between the caller and this window,
 * and DoClose later closes that shade along with this window.
 */
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.customize;
using NordeTec.main.window;
using NordeTec.print.utils;
using System;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NordeTec.sale.window {
    /// <summary>
    /// 欠款单据界面
    /// </summary>
    public partial class QkOrderWindow {
        private readonly model.Sale _sale;
        private readonly Window _owner;
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Re-entry guard for DoZf(string). It is set before the first await and cleared only in
        /// the finally block, so a second confirmation that arrives while a delete is pending
        /// returns at once.
        /// </summary>
        private volatile bool _isOnZf = false;

        public QkOrderWindow(Window owner, model.Sale sale) {
            this.InitializeComponent();

            // The caller is also kept in _owner because ShowDialog later replaces Owner with the
            // shade window, and DoZf still needs the caller to refresh it.
            this.Owner = _owner = owner;

            // Size follows the BasicFontSize resource. For example, 14 gives a width of 700 and a
            // height of 287.
            var basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            this.Width = basicFontSize * 50;

            this._sale = sale;

            this.Tenant.Text = TenantInfoCache.TenantInfo.TenantName + "(历史欠款单)";
            this.TelPhone.Text = "电话:" + TenantInfoCache.TenantInfo.TelPhone;
            this.Address.Text = "地址:" + TenantInfoCache.TenantInfo.Address;
            this.Vip.Text = "客户:" + sale.VipName;
            this.MobilePhone.Text = "手机:" + sale.VipMobilePhone;
            this.CreatedTime.Text = "录入:" + sale.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            this.Employee.Text = "职员:" + sale.EmployeeName;
            this.Order.Text = "单号:" + sale.SaleCode;
            this.Now.Text = "打印:" + common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");
            // Rounds once to a two-decimal string so that the figure and its uppercase form always
            // agree.
            var t = NordeTec.common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.RealMoney.GetValueOrDefault(), 2);
            this.Money.Text = "￥" + t;
            this.Money2.Text = common.Dx.MoneyToUpper(t);
            this.PayMode.Text = "赊账";
            this.Description.Text = "备注:" + sale.Description;
            this.Height = basicFontSize * 20.5;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e) {
            DoClose();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e) {
            this.DragMove();
        }

        /// <summary>
        /// Both permission checks must pass before the confirmation appears. The description typed
        /// there is handed to DoZf(string).
        /// </summary>
        private void DoZf(object sender, RoutedEventArgs e) {
            if (!common.byenum.PermissionEnum.Check(common.byenum.PermissionEnum.VipJs, this, true)) return;
            if (!common.byenum.PermissionEnum.Check(common.byenum.PermissionEnum.Zf, this, true)) return;

            var confirmWindow = new ConfirmWithDescriptionWindow("确定作废该单据吗？", this);
            confirmWindow.SubmitButtonClick += desc => {
                this.DoZf(desc);
            };

            confirmWindow.ShowDialog();
        }

        private async void DoZf(string desc) {
            var hasZf = false;
            if (this._isOnZf) {
                return;
            }
            this._isOnZf = true;
            try {
                var postSupply = new model.PostSale {
                    Id = this._sale.Id
                };
                if (!string.IsNullOrWhiteSpace(desc)) {
                    postSupply.Description = desc;
                }

                LoadingWindow.Current.Show(this);

                // The blocking HTTP delete runs on the thread pool, so the UI thread stays free
                // while the loading window is shown.
                var result =
                    await
                        Task.Run(
                            () => ByHttpClient.Delete<model.Sale>("/tenant/sales", postSupply, null, true));

                LoadingWindow.Current.Hide();

                if (result.Code == "1") {
                    hasZf = true;

                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0d);
                } else {
                    // This code with a state entry means the server refused the request. If the
                    // state equals the Rejected code, the order counts as voided and the owner is
                    // refreshed. Any other state is written back to the local sale. A state that
                    // fails to convert is only logged, and the error message is still shown.
                    if (result.Code == "sync.000001") {
                        if (result.Others != null && result.Others.ContainsKey("state")) {
                            var tempt = result.Others["state"];
                            try {
                                var state = Convert.ToByte(Convert.ToString(tempt));

                                if (common.byenum.OrderStateEnum.Rejected.Code == state) {
                                    hasZf = true;
                                } else {
                                    this._sale.State = state;
                                }
                            } catch (Exception e) {
                                App.log.Error(e.Message);
                                App.log.Error(e.StackTrace);
                            }
                        }
                    }
                    ByHttpClient.HandleErrorMessage(result, this, false);
                }
            } finally {
                // The loading window is hidden again here because an exception thrown before the
                // earlier Hide would otherwise leave it open.
                LoadingWindow.Current.Hide();

                if (hasZf) {
                    // Only these four owner types are refreshed. Any other owner type is left
                    // unchanged, and the window still closes.
                    if (this._owner is VipHistorySzListWindow) {
                        ((VipHistorySzListWindow)this._owner).RemoveAndReload(this._sale);
                    } else if (this._owner is vip.window.VipSzWindow) {
                        ((vip.window.VipSzWindow)this._owner).Reload();
                    } else if (this._owner is vip.window.VipOrderWindow) {
                        ((vip.window.VipOrderWindow)this._owner).Reload();
                    } else if (this._owner is vip.window.VipDzWindowOld) {
                        ((vip.window.VipDzWindowOld)this._owner).Reload();
                    }

                    this.DoClose();
                }
                this._isOnZf = false;
            }
        }

        private void DoPrint(object sender, RoutedEventArgs e) {
            if (this._sale == null) return;
            if (!PrintUtils.CanPrint(this)) return;

            // Reads the customer's current balance from the local SQLite table. A null result
            // converts to a balance of 0.
            var result = SqliteHelper.Instance.ExecuteScalar("select account_balance from t_vip where id = @id",
                new[] { new SQLiteParameter("@id", this._sale.VipId) });

            PrintUtils.PrintVipJs(this._sale, Convert.ToDecimal(result), false);
        }

        /// <summary>
        /// Must be used instead of the base ShowDialog, because DoClose assumes Owner is the shade
        /// window and closes it.
        /// </summary>
        public void ShowDialog() {
            this._shadeWindow = new ShadeWindow { Owner = this.Owner };
            this._shadeWindow.Show();

            this.Owner = this._shadeWindow;

            base.ShowDialog();
        }

        /// <summary>
        /// Activates the original caller, which is the shade window's owner, then closes this
        /// window and the shade window behind it.
        /// </summary>
        private void DoClose() {
            if (this.Owner.Owner != null)
                this.Owner.Owner.Activate();

            this.Close();
            this.Owner.Close();
        }

        private void CzOrderWindow_OnLoaded(object sender, RoutedEventArgs e) {

        }
    }
}
