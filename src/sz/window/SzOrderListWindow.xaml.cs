/*
 * Lists supplier expense documents page by page for a date range and an optional keyword, together
 * with the total expense from the response statistics. Each query stores its filter in _startTime,
 * _endTime and _keyword, so paging and the reload after a void reuse it. Search and Enter read the
 * header fields again and start at page 0. Detail_Click opens SzOrderWindow with this window as
 * owner, and RemoveAndReload is public so other windows can refresh the list after a void.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.result;
using NordeTec.sz.model;

namespace NordeTec.sz.window {
    /// <summary>
    /// SzOrderListWindow.xaml 的交互逻辑：货主支出单列表 (按日期、关键字分页查询)
    /// </summary>
    public partial class SzOrderListWindow : Window {
        /// <summary>
        /// Rows bound to SzList from Window_OnLoaded onward.
        /// </summary>
        private readonly ObservableCollection<SupplierSz> _observedSupplierSzs = new ObservableCollection<SupplierSz>();
        /// <summary>
        /// Paging state bound to PageGrid, also carrying the total expense.
        /// </summary>
        private readonly SupplierSzPage _szPage = new SupplierSzPage();
        private readonly HeaderModel _headerModel = new HeaderModel();
        /// <summary>
        /// The filter of the last query. Editing the header fields does not change it until a new
        /// search.
        /// </summary>
        private DateTime _startTime;
        private DateTime _endTime;
        private string _keyword;
        /// <summary>
        /// Set while RetrieveOrders runs; a call that arrives meanwhile returns without querying.
        /// </summary>
        private volatile bool _loading;

        public SzOrderListWindow(Window owner) {
            InitializeComponent();
            Owner = owner;
            PageGrid.DataContext = _szPage;
            HeaderGrid.DataContext = _headerModel;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e) {
            // 每行约为字号的 2.5 倍高
            var fontSize = (double) Application.Current.Resources["BasicFontSize"];
            // Example: a list height of 600 with a font size of 20 gives floor(600 / 50) = 12
            // rows.
            _szPage.PageSize = (int) Math.Floor(SzList.ActualHeight / (fontSize * 2.5));
            SzList.ItemsSource = _observedSupplierSzs;
            // The first query uses the header model's initial values.
            RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime, _headerModel.Keyword);
        }

        /// <summary>
        /// 查询一页支出单 (PageIndex 从 0 开始，服务端 pageIndex 从 1 开始)，合计支出在 Statistics 的 zcMoney
        /// </summary>
        private async void RetrieveOrders(DateTime startTime, DateTime endTime, string keyword) {
            if (_loading) return;
            _loading = true;
            var reload = false;
            try {
                // Writes the filter to both the header and the stored fields; a retry passes the
                // same values again.
                _headerModel.StartTime = _startTime = startTime;
                _headerModel.EndTime = _endTime = endTime;
                _headerModel.Keyword = _keyword = keyword;
                _observedSupplierSzs.Clear();
                var url = "/tenant/supplier-szs?sortType=desc" +
                          "&pageIndex=" + (_szPage.PageIndex + 1) +
                          "&pageSize=" + _szPage.PageSize +
                          "&st=" + DateTimeUtils.GetDateStartTimestamp(startTime) +
                          "&et=" + DateTimeUtils.GetDateEndTimestamp(endTime);
                if (!string.IsNullOrWhiteSpace(keyword))
                    url += "&kw=" + Uri.EscapeDataString(keyword.Trim());
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Get<List<SupplierSz>>(url, null, true));
                LoadingWindow.Current.Hide();
                if (result.Code == "1") {
                    // The total is updated even when the page comes back empty.
                    _szPage.TotalZcMoney = ReadTotal(result.Statistics, "zcMoney");
                    // An empty first page falls to the else branch and shows no rows. Example: an
                    // empty page 2 becomes page 1 and is queried again.
                    if ((result.Data == null || result.Data.Count == 0) && _szPage.PageIndex > 0) {
                        // 本页已空 (如最后一条被作废)：退回上一页再查
                        _szPage.PageIndex--;
                        reload = true;
                    }
                    else {
                        _szPage.Count = result.Total;
                        // Null Data is treated as an empty list.
                        foreach (var supplierSz in result.Data ?? new List<SupplierSz>())
                            _observedSupplierSzs.Add(supplierSz);
                    }
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally {
                LoadingWindow.Current.Hide();
                _loading = false;
                // Runs after _loading is reset, so the repeated query passes the guard.
                if (reload)
                    RetrieveOrders(startTime, endTime, keyword);
            }
        }

        /// <summary>
        /// 统计值：没有或不是数字时为 0
        /// </summary>
        private static decimal ReadTotal(Dictionary<string, object> statistics, string key) {
            try {
                // Example: "12.5" gives 12.5. A value Convert.ToDecimal cannot read throws, and
                // the catch below returns 0.
                return statistics != null && statistics.ContainsKey(key) ? Convert.ToDecimal(statistics[key]) : 0;
            }
            catch (Exception ex) {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 查看支出单
        /// </summary>
        private void Detail_Click(object sender, RoutedEventArgs e) {
            // The clicked button's Tag holds the row.
            var supplierSz = ((Button) sender).Tag as SupplierSz;
            if (supplierSz == null) return;
            new SzOrderWindow(this, supplierSz).ShowDialog();
        }

        /// <summary>
        /// 支出单作废后：从列表去掉，按原条件重新查询本页 (合计随之更新)
        /// </summary>
        public void RemoveAndReload(SupplierSz supplierSz) {
            if (supplierSz == null) return;
            var old = _observedSupplierSzs.FirstOrDefault(o => o.Id == supplierSz.Id);
            // Returns without reloading when the document is not on this page.
            if (old == null) return;
            _observedSupplierSzs.Remove(old);
            // Uses the stored filter so the same page is refreshed. If it is now empty,
            // RetrieveOrders steps back one page.
            RetrieveOrders(_startTime, _endTime, _keyword);
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e) {
            _szPage.PageIndex = _szPage.PageIndex - 1;
            RetrieveOrders(_startTime, _endTime, _keyword);
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e) {
            _szPage.PageIndex = _szPage.PageIndex + 1;
            RetrieveOrders(_startTime, _endTime, _keyword);
        }

        private void Search_Click(object sender, RoutedEventArgs e) {
            // 新的查询从第一页开始
            _szPage.PageIndex = 0;
            // The edited header values become the new stored filter.
            RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime, _headerModel.Keyword);
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e) {
            // Only Enter searches, reading the header fields like Search_Click.
            if (e.Key != Key.Enter) return;
            _szPage.PageIndex = 0;
            RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime, _headerModel.Keyword);
        }

        private void Help_Click(object sender, RoutedEventArgs e) {
            new SzHelpWindow(this).ShowDialog();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e) {
            // Reads e.Key for the pressed key rather than the keyboard state.
            if (e.Key == Key.Escape)
                DoClose();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e) {
            DoClose();
        }

        private void DoClose() {
            Owner.Activate();
            Close();
        }
    }
}
