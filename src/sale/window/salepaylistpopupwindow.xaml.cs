/*
 * Shows a popup that loads the payment records of one sale from the server, lists them with
 * checkboxes, and sends a delete request for the selected records. The request goes out only after
 * permission checks and a confirmation that may add a description. The observable list is bound to
 * JsListView, and _bySalePage.SelectedCount is kept in step by the checkbox handlers. The window
 * must be opened through its own ShowDialog, which inserts a shade window as owner. DoClose closes
 * that shade window too, and a successful delete also reloads an owning VipOrderWindow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.confirm.window;
using NordeTec.customize;
using NordeTec.main.window;
using NordeTec.result;
using NordeTec.sale.model;
using NordeTec.vip.model;
using NordeTec.vip.window;

namespace NordeTec.sale.window
{
    public partial class SalePayListPopupWindow
    {
        /// <summary>
        /// Sale id placed in the request URL for the payment records.
        /// </summary>
        private readonly string _saleId;
        private readonly ObservableCollection<DzSale> _observedSaleList = new ObservableCollection<DzSale>();
        private readonly SalePageInfo _bySalePage = new SalePageInfo();
        /// <summary>
        /// Null when the owner is not a VipOrderWindow, and then no reload happens after a delete.
        /// </summary>
        private readonly VipOrderWindow _vipOrderWindow;
        /// <summary>
        /// Re-entry guard, so a second load during a running load returns at once.
        /// </summary>
        private volatile bool _loading;
        /// <summary>
        /// Re-entry guard that blocks a second delete request while one is in flight.
        /// </summary>
        private volatile bool _isOnJsOrder;

        private ShadeWindow _shadeWindow;

        public SalePayListPopupWindow(Window owner, string saleId)
        {
            InitializeComponent();
            Owner = owner;
            _vipOrderWindow = owner as VipOrderWindow;

            // 设置宽高
            var basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            // Size scales with the base font: a BasicFontSize of 20 gives a height of 20 * 35.4 -
            // 1 = 707 and a width of 707 * 1.8 = 1272.6.
            Height = basicFontSize * 35.4 - 1;
            Width = Height * 1.8;
            // Centres the window on the primary screen.
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            _saleId = saleId;
            PagePanel.DataContext = _bySalePage;
        }

        private void VipJsOrderListPopupWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The source is attached before loading, so rows added later appear without rebinding.
            JsListView.ItemsSource = _observedSaleList;
            Task.Run(() =>
            {
                // The load is queued back onto the UI thread, because it touches controls and the
                // bound collection.
                Dispatcher.Invoke(RetrieveRechargeOrders);
            });
        }

        private async void RetrieveRechargeOrders()
        {
            if (_loading) return;
            _loading = true;
            try
            {
                // The list and its selection are cleared first, so a failed or empty response
                // leaves both empty and a void cannot go out with a stale count.
                _observedSaleList.Clear();
                _bySalePage.SelectedCount = 0;
                SelectAllCheckBox.IsChecked = false;
                LoadingWindow.Current.Show(this);
                var url = $"/tenant/sales/{_saleId}/pay";
                // The HTTP call runs on a pool thread, and the await resumes on the UI thread
                // before the list is touched.
                var result =
                    await Task.Run(() => ByHttpClient.Get<List<Sale>>(url));
                LoadingWindow.Current.Hide();
                // "1" is the success code, and any other code goes to the shared error handler.
                if (result.Code == "1")
                {
                    var records = result.Data;
                    // With no records, the method returns here and the finally block still hides
                    // the loading window.
                    if (records == null || records.Count == 0)
                    {
                        return;
                    }

                    _observedSaleList.Clear();
                    // Row numbers start at 1, in the order the server returned the records.
                    var index = 1;
                    foreach (var sale in records)
                    {
                        _observedSaleList.Add(new DzSale(sale, null)
                        {
                            CreatedTime = sale.CreatedTime.GetValueOrDefault().ToString("MM-dd HH:mm:ss"),
                            Index = index,
                        });
                        index++;
                    }
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // Hiding again here also covers the path where the request throws.
                LoadingWindow.Current.Hide();
                _loading = false;
                Focus();
            }
        }

        private void Header_MouseDown(object o, MouseButtonEventArgs mouseButtonEventArgs)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// This hides Window.ShowDialog rather than overriding it, so the shade is only added when
        /// the call goes through this type. The shade window takes the original owner and then
        /// becomes this window's owner.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow
            {
                Owner = Owner,
            };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            DataContext = null;
            JsListView.ItemsSource = null;
            // Owner.Owner is the original owner only when the window was opened through the
            // ShowDialog above. It is activated before both windows close so that focus returns to
            // it.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        /// <summary>
        /// Toggles every row and sets the count to 0 or to the full row count, so it matches the
        /// header checkbox.
        /// </summary>
        private void SelectAll_OnClick(object sender, RoutedEventArgs e)
        {
            if (SelectAllCheckBox.IsChecked == true)
            {
                foreach (var dzSale in _observedSaleList)
                {
                    dzSale.Selected = false;
                }

                _bySalePage.SelectedCount = 0;
                SelectAllCheckBox.IsChecked = false;
            }
            else
            {
                foreach (var dzSale in _observedSaleList)
                {
                    dzSale.Selected = true;
                }

                _bySalePage.SelectedCount = _observedSaleList.Count;
                SelectAllCheckBox.IsChecked = true;
            }
        }

        private void ZfButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, only an info message is shown and no request is made.
            if (_bySalePage.SelectedCount == 0)
            {
                var messageWindow = new MessageWindow("请选择要作废的单据", false, false, this, MessageType.Info);
                messageWindow.ShowDialog(false, true);
                return;
            }

            // Both permission checks must pass before the confirmation appears.
            if (!PermissionEnum.Check(PermissionEnum.VipJs, this)) return;
            if (!PermissionEnum.Check(PermissionEnum.Zf, this)) return;

            var confirmWithDescriptionWindow =
                new ConfirmWithDescriptionWindow("确定作废该单据吗？", this);
            // DoZf runs only when the confirmation is submitted, and it receives the entered
            // description.
            confirmWithDescriptionWindow.SubmitButtonClick += desc => { DoZf(desc); };
            confirmWithDescriptionWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            var succeeded = false;
            if (_isOnJsOrder) return;
            _isOnJsOrder = true;
            try
            {
                var postSale = new PostSale
                {
                    SaleList = new List<PostSale>(),
                };
                // A blank or whitespace description is left unset.
                if (!string.IsNullOrWhiteSpace(desc))
                {
                    postSale.Description = desc;
                }

                // Only selected rows go into the nested list, each carrying just its Id; with rows
                // 1 and 3 selected, SaleList holds two entries.
                foreach (var dzSale in _observedSaleList)
                {
                    if (dzSale.Selected)
                    {
                        postSale.SaleList.Add(new PostSale
                        {
                            Id = dzSale.Sale.Id,
                        });
                    }
                }

                LoadingWindow.Current.Show(this);
                var result =
                    await Task.Run(() =>
                        ByHttpClient.Delete<Sale>("/tenant/sales", postSale));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    succeeded = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                }
                else
                {
                    // For this code the list is reloaded, which also clears the selection, and
                    // then the error is reported.
                    if (result.Code == "sync.000001")
                    {
                        RetrieveRechargeOrders();
                    }

                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                // Closing and reloading happen only after success, once the success message has
                // been dismissed.
                if (succeeded)
                {
                    DoClose();
                    if (_vipOrderWindow != null)
                        _vipOrderWindow.Reload();
                }

                _isOnJsOrder = false;
            }
        }

        private void OrderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            // The row's DzSale is carried in the checkbox Tag, and each click moves the count by
            // exactly one.
            var dzSale = (DzSale)checkBox.Tag;
            if (checkBox.IsChecked == true)
            {
                dzSale.Selected = true;
                _bySalePage.SelectedCount += 1;
            }
            else
            {
                dzSale.Selected = false;
                _bySalePage.SelectedCount -= 1;
            }

            // The header checkbox is checked only when the count equals the row count, for example
            // 3 of 3.
            if (_bySalePage.SelectedCount == _observedSaleList.Count)
            {
                SelectAllCheckBox.IsChecked = true;
            }
            else
            {
                SelectAllCheckBox.IsChecked = false;
            }
        }

        private void Mx_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var dzSale = (DzSale)button.Tag;
            // Opens the detail window for the row's Sale without blocking this popup.
            new PaySaleListWindow(this, dzSale.Sale).Show();
        }
    }
}
