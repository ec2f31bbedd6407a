/*
 * Shows a printable voucher for one SupplierSz expense record, with every text field filled once
 * in the constructor. The window can print the record or void it. Voiding checks two permissions,
 * asks for confirmation with a description, then sends an HTTP delete on a background task and
 * interprets the result code. On success, or when the server reports a rejected state, it removes
 * the record from the list window and closes. ShowDialog inserts a ShadeWindow between the
 * original owner and this window, and DoClose depends on that owner chain.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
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
using NordeTec.sz.model;

namespace NordeTec.sz.window {
    public partial class SzOrderWindow : Window {
        /// <summary>
        /// The record shown here. It is also modified in place: DocumentType is set before
        /// printing, and BatchState can be set after a failed void.
        /// </summary>
        private readonly SupplierSz _supplierSz;
        /// <summary>
        /// Null when the owner is not a SzOrderListWindow.
        /// </summary>
        private readonly SzOrderListWindow _szOrderListWindow;
        /// <summary>
        /// Set while a void request is running, so a second submit returns immediately.
        /// </summary>
        private volatile bool _isOnZf;
        private ShadeWindow _shadeWindow;

        public SzOrderWindow(Window owner, SupplierSz supplierSz, bool isZf = false) {
            InitializeComponent();
            Owner = owner;
            // The list window is captured before ShowDialog replaces Owner with the shade window.
            _szOrderListWindow = owner as SzOrderListWindow;
            _supplierSz = supplierSz;
            // The window size scales with the BasicFontSize resource. For example, a size of 14
            // gives a window of 700 by 287.
            double basccSize = (double) Application.Current.Resources["BasicFontSize"];
            Width = basccSize * 50;
            Height = basccSize * 20.5;

            Tenant.Text = TenantInfoCache.TenantInfo.TenantName + "(支出单)";
            SupplyBatchCode.Text = "批次:" + _supplierSz.SupplyBatchCode + "  车号:" + _supplierSz.CarNo;
            Employee.Text = "职员:" + _supplierSz.EmployeeName;
            CreatedTime.Text = "录入:" +
                               _supplierSz.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            Supplier.Text = "货主:" + _supplierSz.SupplierName;
            Order.Text = "单号:" + _supplierSz.SzCode;
            Now.Text = "打印:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");
            // Records with IsBd set get a prefix "(补:" plus the month and day of CreatedTime,
            // placed before the description.
            Description.Text = "备注:" +
                               (_supplierSz.IsBd
                                   ? "(补:" + _supplierSz.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")"
                                   : "") +
                               _supplierSz.Description;
            Address.Text = "地址:" + TenantInfoCache.TenantInfo.Address;
            TelPhone.Text = "电话:" + TenantInfoCache.TenantInfo.TelPhone;

            // 支出信息
            SzName.Text = _supplierSz.SzTypeName;
            PayMoney.Text = "￥" + _supplierSz.ActualPaidMoneyAsString;
            PayMoneyDx.Text = Dx.MoneyToUpper(_supplierSz.ActualPaidMoneyAsString);
            PayMode.Text = _supplierSz.ZFFS;
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private void SzOrderWindow_OnLoaded(object sender, RoutedEventArgs e) {
        }

        private void DoPrint(object sender, RoutedEventArgs e) {
            if (_supplierSz == null) return;
            if (!PrintUtils.CanPrint(this)) return;
            // Mutates the shared record so the print routine receives document type "ZC".
            _supplierSz.DocumentType = "ZC";
            PrintUtils.PrintSz(_supplierSz);
        }

        private void DoZf(object sender, RoutedEventArgs e) {
            if (_supplierSz == null) return;
            if (!PermissionEnum.Check(PermissionEnum.SupplierSz, this, true)) return;
            if (!PermissionEnum.Check(PermissionEnum.Zf, this, true)) return;
            var confirmWithDescriptionWindow =
                new ConfirmWithDescriptionWindow("确认作废支出单据吗？", this);
            // Subscribes the string overload, which receives the description typed into the
            // confirmation dialog.
            confirmWithDescriptionWindow.SubmitButtonClick += DoZf;
            confirmWithDescriptionWindow.ShowDialog();
        }

        private async void DoZf(string desc) {
            var clearDown = false;
            // The return happens before the try block, so the finally block does not run and the
            // flag stays owned by the request already running.
            if (_isOnZf) return;
            _isOnZf = true;
            try {
                // A blank description is sent as null; otherwise the description is trimmed.
                var postSupplierSz = new PostSupplierSz {
                    Id = _supplierSz.Id,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // The delete runs off the UI thread. The await resumes on the UI thread, so the
                // window calls that follow are made from the UI thread.
                var result = await Task.Run(() =>
                {
                    return ByHttpClient.Delete<SupplierSz>("/tenant/supplier-szs",
                        postSupplierSz);
                });
                LoadingWindow.Current.Hide();
                // "1" is the only code treated as success.
                if (result.Code == "1") {
                    clearDown = true;
                    var mw = new MessageWindow("作废成功！", false, false, this, MessageType.Success);
                    mw.ShowDialog(false);
                }
                else {
                    // The server reports a state value in Others. If it converts to the Rejected
                    // code, the record is still removed and the window closed. Text that is not
                    // numeric or exceeds a byte throws; the exception is logged and the window
                    // stays open.
                    if (result.Code == "sync.000001") {
                        if (result.Others != null) {
                            if (result.Others.ContainsKey("state")) {
                                var o = result.Others["state"];
                                try {
                                    var b = Convert.ToByte(Convert.ToString(o));
                                    if (OrderStateEnum.Rejected.Code == b) {
                                        clearDown = true;
                                    }
                                }
                                catch (Exception exception) {
                                    App.log.Error(exception.Message);
                                    App.log.Error(exception.StackTrace);
                                }
                            }
                        }
                    }
                    else if (result.Code == "sync_batch.000001") {
                        if (result.Others != null) {
                            if (result.Others.ContainsKey("state")) {
                                var o = result.Others["state"];
                                try {
                                    var b = Convert.ToByte(Convert.ToString(o));
                                    if (b == 2) {
                                        _supplierSz.BatchState = 2;
                                    }
                                }
                                catch (Exception exception) {
                                    App.log.Error(exception.Message);
                                    App.log.Error(exception.StackTrace);
                                }
                            }
                        }
                    }

                    // Runs for every code other than "1", including the two cases above, so the
                    // error message is shown even when the window then closes.
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally {
                // A second Hide ensures the loading window is closed even if an exception was
                // thrown before the Hide after the request.
                LoadingWindow.Current.Hide();
                if (clearDown) {
                    // Only runs when the owner was a list window; otherwise only the close
                    // happens.
                    _szOrderListWindow?.RemoveAndReload(_supplierSz);
                    DoClose();
                }

                // Reset last, after any close, so even an exception leaves voiding available
                // again.
                _isOnZf = false;
            }
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e) {
            DoClose();
        }

        /// <summary>
        /// This method hides Window.ShowDialog rather than overriding it, so only calls made
        /// through a SzOrderWindow reference add the shade. The shade is owned by the original
        /// owner and becomes this window's owner; base.ShowDialog then blocks until close.
        /// </summary>
        public new void ShowDialog() {
            _shadeWindow = new ShadeWindow {Owner = Owner};
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose() {
            // Owner is expected to be the shade window, so Owner.Owner is the original window.
            // That window is activated first, then this window is closed, and finally the shade is
            // closed.
            Owner.Owner.Activate();

            Close();
            Owner.Close();
        }
    }
}
