/*
 * Shows a modal popup that lists a supplier's payment balance records fetched from the server,
 * lets the user tick rows one by one or all at once, and voids the ticked rows with one delete
 * request. The first load is queued onto the UI thread after the window has loaded, and HTTP calls
 * run on the thread pool with results applied back on the UI thread. Two volatile flags keep loads
 * from overlapping and void requests from overlapping. ShowDialog puts a shade window between the
 * owner and this popup, DoClose closes both, and a successful void reloads the owning supplier
 * order window when the owner is one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.confirm.window;
using NordeTec.customize;
using NordeTec.main.window;
using NordeTec.result;
using System.Windows.Input;
using NordeTec.supply.model;
using System.Threading.Tasks;
using NordeTec.vip.model;
using System.Windows.Controls;

namespace NordeTec.supply.window
{
    /// <summary>
    /// SupplyPayListPopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplyPayListPopupWindow
    {
        private readonly string _supplyId;
        /// <summary>
        /// Null when the owner passed in is not a SupplierOrderWindow; the reload after a void is
        /// then skipped.
        /// </summary>
        private readonly SupplierOrderWindow _supplierOrderWindow;
        private ShadeWindow _shadeWindow;
        private readonly ObservableCollection<DzSupplyBalance> _observedJsList = new ObservableCollection<DzSupplyBalance>();
        /// <summary>
        /// Holds SelectedCount for the page panel binding; the select-all and row checkbox handlers
        /// keep it equal to the number of rows with Selected set.
        /// </summary>
        private readonly SalePageInfo _bySalePage = new SalePageInfo();

        //减锁
        private volatile bool _loading = false;

        //做单锁
        private volatile bool _isOnJsOrder = false;

        public SupplyPayListPopupWindow(Window owner, string supplyId)
        {
            InitializeComponent();
            Owner = owner;
            _supplierOrderWindow = owner as SupplierOrderWindow;
            var fs = (double)Application.Current.Resources["BasicFontSize"];
            // Size follows the font resource; for example a BasicFontSize of 14 gives a Height of
            // 14 * 35.4 - 1 = 494.6 and a Width of 890.28, and the window is then centred on the
            // primary screen.
            Height = fs * 35.4 - 1;
            Width = Height * 1.8;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            _supplyId = supplyId;
            PagePanel.DataContext = _bySalePage;
        }

        private void VipJsOrderListPopupWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            JsListView.ItemsSource = _observedJsList;
            // Task.Run plus Dispatcher.Invoke moves the load back onto the UI thread, so it starts
            // only after this Loaded handler has returned.
            Task.Run(() =>
            {
                Dispatcher.Invoke(RetrieveRechargeOrders);
            });
        }

        private async void RetrieveRechargeOrders()
        {
            //锁住请求
            // A load that starts while another is pending returns at once, before the try, so
            // the pending load keeps its flag and loading window.
            if (_loading) return;
            _loading = true;
            try
            {
                //清空原数据 (选中数和全选一并清空)
                _observedJsList.Clear();
                _bySalePage.SelectedCount = 0;
                SelectAllCheckBox.IsChecked = false;

                LoadingWindow.Current.Show(this);

                var url = $"/tenant/supply-balances/{_supplyId}/pay";
                // Only the HTTP call leaves the UI thread; the await resumes on it, so the
                // ObservableCollection is filled on the thread that owns it.
                var result = await Task.Run(() => ByHttpClient.Get<List<SupplyBalance>>(url));
                // Hidden before any error message is shown; the finally block hides it again so an
                // exception does not leave it open.
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    var appendSupplyBalances = result.Data;
                    // A null or empty result leaves the list empty, and the finally block still
                    // clears the flag.
                    if (appendSupplyBalances == null || appendSupplyBalances.Count == 0)
                    {
                        return;
                    }

                    _observedJsList.Clear();
                    var idx = 1;
                    foreach (var order in appendSupplyBalances)
                    {
                        // Index numbers the rows from 1 in the order the server returned them; a
                        // missing CreatedTime is formatted from the default DateTime.
                        _observedJsList.Add(new DzSupplyBalance(order)
                        {
                            CreatedTime = order.CreatedTime.GetValueOrDefault().ToString("MM-dd HH:mm:ss"),
                            Index = idx
                        });
                        ++idx;
                    }
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
                // Gives focus back to this window after the loading window has been shown over it.
                Focus();
            }
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        public new void ShowDialog()
        {
            // The shade is owned by the original owner and then becomes this window's owner, which
            // DoClose relies on.
            _shadeWindow = new ShadeWindow() { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            DataContext = null;
            this.JsListView.ItemsSource = null;
            // Owner is the shade window here, so Owner.Owner is the window given to the
            // constructor; this needs the ShowDialog above to have run first.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void SelectAll_OnClick(object sender, RoutedEventArgs e)
        {
            // When the box reads checked, every row is cleared and the count set to 0; otherwise
            // every row is selected and the count set to the row count.
            if (SelectAllCheckBox.IsChecked == true)
            {
                var itemSource = _observedJsList;
                foreach (var dzSupplyBalance in itemSource)
                {
                    dzSupplyBalance.Selected = false;
                }

                _bySalePage.SelectedCount = 0;
                SelectAllCheckBox.IsChecked = false;
            }
            else
            {
                var itemSource = _observedJsList;
                foreach (var dzSupplyBalance in itemSource)
                {
                    dzSupplyBalance.Selected = true;
                }

                _bySalePage.SelectedCount = _observedJsList.Count;
                SelectAllCheckBox.IsChecked = true;
            }
        }

        private void ZfButton_Click(object sender, RoutedEventArgs e)
        {
            // Selection is checked first, then both permissions, and only then is confirmation
            // asked; DoZf receives the entered description on submit.
            if (_bySalePage.SelectedCount == 0)
            {
                var win = new MessageWindow("请选择要作废的单据", false, false, this, MessageType.Info);
                win.ShowDialog(false, true);
                return;
            }

            if (!PermissionEnum.Check(PermissionEnum.SupplierJs, this)) return;
            if (!PermissionEnum.Check(PermissionEnum.Zf, this)) return;

            var win2 = new ConfirmWithDescriptionWindow("确定作废该单据吗？", this);
            win2.SubmitButtonClick += DoZf;
            win2.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            var isOpSuccess = false;
            //锁住请求
            if (_isOnJsOrder) return;
            _isOnJsOrder = true;
            try
            {
                // The outer object carries the optional description, and its list holds one entry
                // with only an Id for each selected row.
                var postSupplyBalance = new PostSupplyBalance
                {
                    SupplyBalanceList = new List<PostSupplyBalance>()
                };
                if (!string.IsNullOrWhiteSpace(desc))
                {
                    postSupplyBalance.Description = desc;
                }

                var itemSource = _observedJsList;
                foreach (var x in itemSource)
                {
                    if (x.Selected)
                    {
                        postSupplyBalance.SupplyBalanceList.Add(new PostSupplyBalance
                        {
                            Id = x.SupplyBalance.Id
                        });
                    }
                }

                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Delete<SupplyBalance>("/tenant/supply-balances", postSupplyBalance));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    isOpSuccess = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                }
                else
                {
                    if (result.Code == "sync.000001")
                    {
                        // This reload is not awaited; it empties the list, resets the count and
                        // unchecks select-all while the error message is being handled.
                        RetrieveRechargeOrders();
                    }

                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                // Only a successful void closes the popup and the shade and reloads the parent;
                // after a failure the window stays open with its rows.
                if (isOpSuccess)
                {
                    DoClose();
                    _supplierOrderWindow?.Reload();
                }

                _isOnJsOrder = false;
            }
        }

        private void OrderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            // The Tag holds the row's item; select-all is checked only when the count reaches the
            // row count, for example 3 ticked of 3 rows.
            var jsVoucher = (DzSupplyBalance)checkBox.Tag;
            if (checkBox.IsChecked == true)
            {
                jsVoucher.Selected = true;
                _bySalePage.SelectedCount++;
            }
            else
            {
                jsVoucher.Selected = false;
                _bySalePage.SelectedCount--;
            }

            if (_bySalePage.SelectedCount == _observedJsList.Count)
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
            var bt = (Button)sender;
            var supplyRecharge = (DzSupplyBalance)bt.Tag;
            // Opens a non-modal detail window for the clicked row's balance, so this popup stays
            // usable.
            var window = new PaySupplyListWindow(this, supplyRecharge.SupplyBalance);
            window.Show();
        }
    }
}
