/*
 * Lists sales and return documents (documentType XS,XT) in a date range, with an optional keyword,
 * one page at a time. A SaleOrderPage on the right shows the selected document. The window
 * implements IOrderPageOutInterface<Sale> and hands itself to that page, which calls back into
 * ZfSuccess, ReloadEntity, RemoveCurrentAndReload, EntityUpdated, IsOnModify and IsPrint.
 * _currentSale links the two sides: DoLoadDetail sets it, EntityUpdated swaps the matching list
 * row for the fetched object, and RemoveCurrentAndReload drops it and queries again. Two volatile
 * flags stop overlapping list and detail loads, and the MQTT subscription made in the constructor
 * is removed when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.common.interface1;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.print.model;
using NordeTec.result;
using NordeTec.sale.model;
using NordeTec.sale.page;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 销售单据：日期范围内的销售单和退货单 (分页)，选中的单据在右侧的 SaleOrderPage 中查看、作废、打印、修改、货主抹零
    /// </summary>
    public partial class SaleOrderListWindow : Window, IOrderPageOutInterface<Sale>
    {
        /// <summary>
        /// Bound as the ItemsSource of SaleList once the window has loaded; EntityUpdated replaces
        /// rows in place, matching them by Id.
        /// </summary>
        private readonly ObservableCollection<Sale> _observedSales = new ObservableCollection<Sale>();
        /// <summary>
        /// PageIndex is zero-based here and is sent to the server plus one; Count is taken from the
        /// server's Total.
        /// </summary>
        private readonly ByPage _page = new ByPage();
        private readonly HeaderModel _headerModel = new HeaderModel();
        private readonly SaleOrderPage _saleOrderPage;
        // 右侧显示的单据
        private Sale _currentSale;
        /// <summary>
        /// _loading guards RetrieveOrders and _onLoadingDetail guards DoLoadDetail, so a second
        /// call while one is in flight is dropped rather than queued.
        /// </summary>
        private volatile bool _loading;
        private volatile bool _onLoadingDetail;

        public SaleOrderListWindow(Window owner)
        {
            InitializeComponent();
            this.Owner = owner;
            PagePanel.DataContext = _page;
            HeaderGrid.DataContext = _headerModel;
            // This reads the same "print_xs" setting as the cashier window but never writes it
            // back.
            PrintCheckBox.IsChecked = PrintConfig.IsPrintFunc("print_xs");
            // One page instance is created and reused for every document selected.
            _saleOrderPage = new SaleOrderPage(this, this);
            SaleOrderFrame.Content = _saleOrderPage;
            // The handler is removed on Closed so the static event stops calling into a closed
            // window.
            ByMqttClient.MessageDealer += MqttMsgReceived;
            Closed += (s, e) => ByMqttClient.MessageDealer -= MqttMsgReceived;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // 每行约 2.5 倍字号高
            _page.PageSize = (int)Math.Floor(SaleList.ActualHeight / (fontSize * 2.5));
            SaleList.ItemsSource = _observedSales;
            // BeginInvoke lets the first query start after this handler has returned.
            Dispatcher.BeginInvoke(new Action(RetrieveOrders));
        }

        /// <summary>
        /// 推送：租户参数变化时更新货主抹零按钮 (在后台线程调用)
        /// </summary>
        private void MqttMsgReceived(string key, object o)
        {
            // The key is matched case-insensitively, and Invoke moves the button update onto the
            // UI thread.
            if (key != null && key.ToLower() == "tenantconfig")
            {
                Dispatcher.Invoke(_saleOrderPage.DealAllowPreYh);
            }
        }

        private async void RetrieveOrders()
        {
            if (_loading) return;
            _loading = true;
            // Set when an empty page makes the query step back one page; the repeat query is
            // issued from finally.
            var stepBack = false;
            try
            {
                // Rows are cleared before the request, so stale rows disappear even if the query
                // fails.
                _observedSales.Clear();
                LoadingWindow.Current.Show(this);
                // pageIndex 从 1 开始；st、et 为开始日期 00:00:00 到结束日期 23:59:59 的时间戳
                var url = "/tenant/sales?sortType=desc" +
                          "&pageIndex=" + (_page.PageIndex + 1) +
                          "&pageSize=" + _page.PageSize +
                          "&st=" + DateTimeUtils.GetDateStartTimestamp(_headerModel.StartTime) +
                          "&et=" + DateTimeUtils.GetDateEndTimestamp(_headerModel.EndTime) +
                          "&documentType=XS,XT";
                if (!string.IsNullOrWhiteSpace(_headerModel.Keyword))
                    url += "&kw=" + Uri.EscapeDataString(_headerModel.Keyword.Trim());
                var result = await Task.Run(() => ByHttpClient.Get<List<Sale>>(url));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // For example, if page 3 (index 2) held one document and it was voided, the
                    // page now comes back empty, so the index drops to 1 and the query repeats. On
                    // the first page, an empty result is simply shown.
                    if ((result.Data == null || result.Data.Count == 0) && _page.PageIndex > 0)
                    {
                        // 当前页已空 (如最后一条已作废)：退回上一页再查
                        _page.PageIndex--;
                        stepBack = true;
                    }
                    else
                    {
                        _page.Count = result.Total;
                        // Data can be null here (first page, no rows), hence the null-conditional
                        // call.
                        result.Data?.ForEach(_observedSales.Add);
                    }
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
                // The repeat query is called only after _loading has been cleared; otherwise its
                // own guard would drop it.
                if (stepBack)
                    RetrieveOrders();
            }
        }

        private void SaleList_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sale = SaleList.SelectedItem as Sale;
            if (sale == null) return;
            DoLoadDetail(sale);
        }

        /// <summary>
        /// 读取单据的商品和支付 (GET /tenant/sales/{id})，在右侧显示；已作废的从列表中去掉
        /// </summary>
        private async void DoLoadDetail(Sale sale)
        {
            // Detail loads are ignored while one is running or while the page is in modify mode,
            // so an edit in progress is not replaced.
            if (_onLoadingDetail || _saleOrderPage.OnModifyMode()) return;
            _onLoadingDetail = true;
            try
            {
                LoadingWindow.Current.Show(this);
                Result<Sale> result = await Task.Run(() => ByHttpClient.Get<Sale>("/tenant/sales/" + sale.Id));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                if (result.Data == null) return;
                // State 0 counts as voided: the user is told, the row is removed and the list is
                // queried again.
                if (result.Data.State == 0)
                {
                    new MessageWindow("该单据已作废！", false, false, this).ShowDialog(false, true, 0);
                    // Set first because RemoveCurrentAndReload finds the row by _currentSale.Id.
                    _currentSale = sale;
                    RemoveCurrentAndReload();
                    return;
                }
                // 列表中的这一行换成读取到的单据
                _currentSale = sale;
                // _currentSale must still point at the listed row so EntityUpdated can find it by
                // Id; afterwards it points at the fetched document.
                EntityUpdated(result.Data);
                _saleOrderPage.InitSale(result.Data);
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _onLoadingDetail = false;
            }
        }

        /// <summary>
        /// 作废成功：从列表中去掉；作废并重开时关闭本窗口，单据的客户和商品放回收银台
        /// </summary>
        public void ZfSuccess(bool reuse)
        {
            // After a detail load this holds the fetched document (with its ProductList), because
            // EntityUpdated replaced it.
            var sale = _currentSale;
            // Void-and-reopen only happens when the owner is a SaleWindow and a document is
            // current; otherwise the row is just removed.
            if (reuse && sale != null && Owner is SaleWindow saleWindow)
            {
                // This window closes before Reuse runs, so any message Reuse shows appears over
                // the home window.
                DoClose();
                saleWindow.Reuse(sale);
                return;
            }
            RemoveCurrentAndReload();
        }

        /// <summary>
        /// 重新读取当前单据
        /// </summary>
        public void ReloadEntity()
        {
            if (_currentSale != null)
                DoLoadDetail(_currentSale);
        }

        public void RemoveCurrentAndReload()
        {
            // The row is matched by Id, not by reference, since rows may have been replaced by
            // fetched copies.
            var old = _currentSale == null ? null : _observedSales.FirstOrDefault(o => o.Id == _currentSale.Id);
            if (old != null) _observedSales.Remove(old);
            _currentSale = null;
            // Passing null clears the right-hand page.
            _saleOrderPage.InitSale(null);
            RetrieveOrders();
        }

        /// <summary>
        /// 单据已更新 (读取或修改后)：列表中的同一单据换成新的
        /// </summary>
        public void EntityUpdated(Sale newEntity)
        {
            // When no row matches, IndexOf(null) gives -1, so only _currentSale and the selection
            // change.
            var index = _currentSale == null ? -1 : _observedSales.IndexOf(_observedSales.FirstOrDefault(o => o.Id == _currentSale.Id));
            if (index >= 0)
                _observedSales[index] = newEntity;
            _currentSale = newEntity;
            // Selecting the new object keeps the highlight on the row that was just replaced.
            SaleList.SelectedItem = newEntity;
        }

        /// <summary>
        /// 修改单据时锁定列表和查询
        /// </summary>
        public void IsOnModify(bool modifying)
        {
            // The list, the search header and the paging buttons are disabled together so no other
            // load can start during an edit.
            SaleList.IsEnabled = !modifying;
            HeaderGrid.IsEnabled = !modifying;
            PagePanel.IsEnabled = !modifying;
        }

        /// <summary>
        /// 改单收银后是否打印
        /// </summary>
        public bool IsPrint()
        {
            return PrintCheckBox.IsChecked == true;
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // A new search always starts again at the first page.
            _page.PageIndex = 0;
            RetrieveOrders();
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Search_Click(null, null);
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            _page.PageIndex = _page.PageIndex - 1;
            RetrieveOrders();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            _page.PageIndex = _page.PageIndex + 1;
            RetrieveOrders();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new SaleOrderHelpWindow(this).ShowDialog();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Escape))
                DoClose();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void DoClose()
        {
            // The owner is activated before closing so focus returns to the home window.
            this.Owner.Activate();
            this.Close();
        }
    }
}
