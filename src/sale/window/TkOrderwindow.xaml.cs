/*
 * Shows a refund slip for a sale in a dialog and lets the user void or print it. The constructor
 * fills the text fields from the tenant cache and the sale. ShowDialog places a shade window
 * between the original owner and this dialog, and DoClose relies on that chain to close both and
 * return focus. Voiding checks permissions, asks for confirmation and sends an HTTP delete. On
 * success it refreshes the owner's list and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;

using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using NordeTec.account.window;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.main.window;
using NordeTec.print.utils;
using NordeTec.result;
using NordeTec.sale.model;
using NordeTec.vip.window;
using Newtonsoft.Json.Linq;

namespace NordeTec.sale.window
{
    /// <summary>
    /// TkOrderWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class TkOrderWindow : Window
    {

        /// <summary>
        /// Guards the async void path against re-entry; volatile makes each read see the latest
        /// write.
        /// </summary>
        private volatile bool _isOnZf = false;
        private Sale _sale;
        /// <summary>
        /// Holds the original owner, because ShowDialog later replaces Owner with the shade window.
        /// </summary>
        private Window _owner;
        private ShadeWindow _shadeWindow;

        public TkOrderWindow(Window owner, Sale sale)
        {
            InitializeComponent();
            this.Owner = this._owner = owner;
            // Width and Height scale with this resource, which must hold a boxed double or the
            // unboxing cast throws.
            double basicFontSize = (double)System.Windows.Application.Current.Resources["BasicFontSize"];
            this.Width = basicFontSize * 50;

            this._sale = sale;

            this.Tenant.Text = TenantInfoCache.TenantInfo.TenantName + "(退款单)";
            this.TelPhone.Text = "电话:" + TenantInfoCache.TenantInfo.TelPhone;
            this.Address.Text = "地址:" + TenantInfoCache.TenantInfo.Address;

            this.Vip.Text = "客户:" + sale.VipName;
            this.MobilePhone.Text = "手机:" + sale.VipMobilePhone;
            this.CreatedTime.Text = "录入:" + sale.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            this.Employee.Text = "职员:" + sale.EmployeeName;
            this.Order.Text = "单号:" + sale.SaleCode;
            this.Now.Text = "打印:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");
            // Abs shows the amount as positive whatever its sign, and a null amount counts as 0;
            // for example -35.5 is passed on as 35.5, and the uppercase text is built from the
            // same string.
            string money = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(sale.ReceivedMoney.GetValueOrDefault()), 2);
            this.Money.Text = "￥" + money;
            this.Money2.Text = Dx.MoneyToUpper(money);
            this.PayMode.Text = sale.ZFFS;

            this.Description.Text = "备注:" + sale.Description;
            
            
            
            this.Height = basicFontSize * 20.5;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }



        //作废
        private void DoZf(object sender, RoutedEventArgs e)
        {
            // Both permissions are required; short-circuiting skips the second check when the
            // first fails.
            if (!PermissionEnum.Check(PermissionEnum.VipJs, this, true)
                || !PermissionEnum.Check(PermissionEnum.Zf, this,true)) return;

            ConfirmWithDescriptionWindow confirmWindow = new ConfirmWithDescriptionWindow("确认作废退款单据吗？", this);
            confirmWindow.SubmitButtonClick += (desc) =>
            {
                DoZf(desc);
            };
            confirmWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            bool isSuccess = false;
            // Blocks a second void request while one is still running; the flag is cleared in
            // finally, which the blocked call does not reach.
            if(_isOnZf) return;
            _isOnZf = true;
            try
            {
                PostSale postSale = new PostSale();
                postSale.Id = this._sale.Id;
                postSale.Description = desc.GetNullIfNullOrWhiteSpaceAndTrim();
                LoadingWindow.Current.Show(this);
                // The delete runs on a thread-pool thread so the UI stays responsive, and the code
                // after await resumes on the UI thread.
                var result = await Task.Run(() => ByHttpClient.Delete<Sale>("/tenant/sales", postSale, null,true));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    isSuccess = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                }
                else if (result.Code == "sync.000001")//单据已同步
                {
                    // A "synced" reply carries the sale's state in Others; state 0 counts as a
                    // success, so the owner is refreshed and the dialog closes, while any other
                    // value is stored on the sale.
                    if (result.Others != null && result.Others.ContainsKey("state"))
                    {
                        var stateObj = result.Others["state"];
                        try
                        {
                            // Converting through a string accepts numeric or string JSON values;
                            // non-numeric or out-of-range values are logged and leave isSuccess
                            // false.
                            var state = Convert.ToByte(Convert.ToString(stateObj));
                            if (state == 0)
                            {
                                isSuccess = true;
                            }
                            else
                            {
                                this._sale.State = state;
                            }
                        }
                        catch (Exception e)
                        {
                            App.log.Error(e.Message);
                            App.log.Error(e.StackTrace);
                        }
                    }
                    
                    // The server's message is shown even when state 0 turned the result into a
                    // success.
                    ByHttpClient.HandleErrorMessage(result, this,false);
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this,false);
                }
            }
            finally
            {
                // Hidden again here so the loading window also disappears when the request throws.
                LoadingWindow.Current.Hide();
                if (isSuccess)
                {
                    // Only these three owner types are refreshed; with any other owner the dialog
                    // still closes.
                    if (this._owner is VipRechargeOrderListWindow)
                        ((VipRechargeOrderListWindow)this._owner).RemoveAndReload(_sale);
                    else if (this._owner is VipDzWindowOld)
                    {
                        ((VipDzWindowOld)this._owner).Reload();
                    }
                    else if (this._owner is VipOrderWindow)
                    {
                        ((VipOrderWindow)this._owner).Reload();
                    }
                    this.ButtonClose_OnClick(null, null);
                }

                _isOnZf = false;
            }
        }

        //打印
        private void DoPrint(object sender, RoutedEventArgs e)
        {
            if (this._sale == null) return;
            if (!PrintUtils.CanPrint(this)) return;
            // The balance comes from the local t_vip row for the sale's VipId, not from the sale,
            // and is passed to the print routine.
            PrintUtils.PrintVipJs(this._sale, Convert.ToDecimal(SqliteHelper.Instance.ExecuteScalar("select account_balance from t_vip where id = @id", new SQLiteParameter[] { new SQLiteParameter("@id", this._sale.VipId) })),false);

        }

        /// <summary>
        /// Hides Window.ShowDialog with new, so the shade layer appears only when the call is made
        /// through a TkOrderWindow reference.
        /// </summary>
        public new void ShowDialog()
        {

            _shadeWindow = new ShadeWindow()
            {
                Owner = this.Owner,
            };
            _shadeWindow.Show();

            // From here on Owner is the shade window, and DoClose depends on that.
            this.Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            // Owner.Owner is the original window; it is activated before the shade closes so focus
            // returns to it.
            this.Owner.Owner.Activate();
            this.Close();
            this.Owner.Close();
        }

     
        

        private void CzOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            
        }
    }

}
