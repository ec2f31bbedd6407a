/*
 * Shows a paged, filterable list of supply balances from the tenant "/tenant/supply-balances/xj"
 * endpoint, with totals for the whole query bound beside it. RetrieveOrders is the single loader.
 * Each search, page change, month choice or Reload clears the bound collection, builds a query
 * from the header model, the page model and the type combo box, and refills the collection, while
 * the _loading flag drops overlapping calls. Row buttons refetch one record before opening a
 * detail or batch window. A voided record is removed locally by RemoveAndReload, which subtracts
 * its figures from the totals, renumbers the rows and tops the page up through
 * GetOneAndAddToObserved.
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
using NordeTec.common.byenum;
using NordeTec.common.utils;
using NordeTec.common.model;
using NordeTec.customize;
using NordeTec.confirm.window;
using NordeTec.hs.model;
using NordeTec.supply.model;
using NordeTec.supply.service;
using NordeTec.product.service;
using NordeTec.pending.service;
using NordeTec.result;

namespace NordeTec.hs.window {
    /// <summary>
    /// XjOrderListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class XjOrderListWindow {
        /// <summary>
        /// Date range of the last successful non-empty load. The paging buttons and the single-row
        /// top-up reuse it, so dates edited in the header but not yet searched don't affect paging.
        /// </summary>
        private DateTime _startTime;
        private DateTime _endTime;
        /// <summary>
        /// Bound to XjList in Window_OnLoaded. It is cleared at the start of every RetrieveOrders
        /// call, so it stays empty while a request is running or after it fails.
        /// </summary>
        private readonly ObservableCollection<SupplyBalance> _observedSupplyBalances = new ObservableCollection<SupplyBalance>();

        /// <summary>
        /// Shared by RetrieveOrders and GetOneAndAddToObserved. A call that arrives while the flag
        /// is set returns at once and is not queued, so a top-up requested during a page load is
        /// silently skipped.
        /// </summary>
        private volatile bool _loading;

        /// <summary>
        /// Stays set for the whole detail flow, including the modal XjOrderWindow, because
        /// ShowDialog runs inside the try. A second detail click is ignored until that dialog
        /// closes.
        /// </summary>
        private volatile bool _onLoadingDetail;

        /// <summary>
        /// Holds the zero-based PageIndex, PageSize, Count, TotalPage and the six totals, and is
        /// bound to PageGrid.
        /// </summary>
        private readonly HsPage _hsPage = new HsPage();
        private readonly HeaderModel _headerModel = new HeaderModel();

        public XjOrderListWindow(Window owner) {
            InitializeComponent();
            Owner = owner;
            _hsPage.Show = Visibility.Hidden;
            PageGrid.DataContext = _hsPage;
            HeaderGrid.DataContext = _headerModel;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e) {
            double defaultSize = (double)Application.Current.Resources["BasicFontSize"];
            // Runs in Loaded because ActualHeight is zero before layout. The divisor approximates
            // the row height, for example a 600 high list with font size 16 gives floor(600 / 40)
            // = 15 rows per page.
            _hsPage.PageSize = (int)Math.Floor(XjList.ActualHeight / (defaultSize * 2.5));
            XjTypeComboBox.ItemsSource = new List<XjTypeEnum>() { XjTypeEnum.AllOrder, XjTypeEnum.HasHs, XjTypeEnum.HasXj };
            XjTypeComboBox.SelectedIndex = 0;
            XjList.ItemsSource = _observedSupplyBalances;
            // Hops to the thread pool and straight back to the dispatcher, so the first load runs
            // on the UI thread only after this handler has returned.
            Task.Run(() => {
                Dispatcher.Invoke(() => {
                    RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime);
                });
            });
        }

        /// <summary>
        /// Async void loader. The server page number is one-based, so PageIndex 2 is sent as
        /// pageIndex=3. An empty page past the first steps PageIndex back by one and reloads from
        /// the finally block once _loading has been cleared, because a reload made while the flag
        /// is still set would return immediately.
        /// </summary>
        private async void RetrieveOrders(DateTime startTime, DateTime endTime) {
            if (_loading) return;
            var reload = false;
            try {
                _loading = true;
                _observedSupplyBalances.Clear();
                // The previous-page button can push PageIndex to -1, and this clamps it back to
                // the first page.
                if (_hsPage.PageIndex < 0) _hsPage.PageIndex = 0;

                string url = "/tenant/supply-balances/xj?state=1&sortType=desc&pageIndex=" + (_hsPage.PageIndex + 1) + "&pageSize=" + _hsPage.PageSize + "&st=" + DateTimeUtils.GetDateStartTimestamp(startTime) +
                             "&et=" + DateTimeUtils.GetDateEndTimestamp(endTime);
                if ((int)XjTypeComboBox.SelectedValue == 2) { //有核算数据
                    url += "&batchState=" + 2;
                } else if ((int)XjTypeComboBox.SelectedValue == 3) { //无核算数据
                    url += "&batchState=" + 3;
                }
                if (!string.IsNullOrWhiteSpace(_headerModel.Keyword)) {
                    url += "&kw=" + Uri.EscapeDataString(_headerModel.Keyword.Trim());
                }
                // The totals for the whole query are read from result.Statistics of this response.
                var header = new Dictionary<string, string> {
                    { "Bellanix-Request-Items", "product" },
                    { "Bellanix-Query-Stat", "1" }
                };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Get<List<SupplyBalance>>(url, header));
                LoadingWindow.Current.Hide();
                if (result.Code == "1") {
                    ResetTotalInfo(result.Statistics);
                    // Totals are applied even when the page is empty. For example, PageIndex 3
                    // with no rows becomes 2 and reloads, while an empty first page just takes
                    // Count from Total.
                    if (result.Data == null || result.Data.Count == 0) {
                        if (_hsPage.PageIndex > 0) {
                            _hsPage.PageIndex--;
                            reload = true;
                        } else {
                            _hsPage.Count = result.Total;
                        }
                        return;
                    }
                    _hsPage.Count = result.Total;
                    // Rows are numbered across pages, so PageIndex 2 with PageSize 15 starts at
                    // 31.
                    var index = _hsPage.PageIndex * _hsPage.PageSize + 1;
                    foreach (var supplyBalance in result.Data) {
                        supplyBalance.Index = index;
                        _observedSupplyBalances.Add(supplyBalance);
                        index++;
                    }
                    // The range is saved and echoed back to the header only after rows have
                    // arrived.
                    _startTime = startTime;
                    _endTime = endTime;
                    _headerModel.StartTime = _startTime;
                    _headerModel.EndTime = _endTime;
                } else {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            } finally {
                _loading = false;
                if (reload) {
                    RetrieveOrders(startTime, endTime);
                }
                Focus();
            }
        }

        /// <summary>
        /// Null statistics or missing keys give zeros. If a Convert call throws, the exception is
        /// logged before any assignment, so the previous totals remain displayed.
        /// </summary>
        private void ResetTotalInfo(Dictionary<string, object> statistics) {
            try {
                decimal supplyCount = 0;
                decimal supplyWeight = 0;
                decimal saleCount = 0;
                decimal saleWeight = 0;
                decimal saleMoney = 0;
                decimal primeMoney = 0;
                if (statistics != null) {
                    supplyCount = statistics.ContainsKey("supplyCount") ? Convert.ToDecimal(statistics["supplyCount"]) : 0;
                    supplyWeight = statistics.ContainsKey("supplyWeight") ? Convert.ToDecimal(statistics["supplyWeight"]) : 0;
                    saleCount = statistics.ContainsKey("saleCount") ? Convert.ToDecimal(statistics["saleCount"]) : 0;
                    saleWeight = statistics.ContainsKey("saleWeight") ? Convert.ToDecimal(statistics["saleWeight"]) : 0;
                    primeMoney = statistics.ContainsKey("primeMoney") ? Convert.ToDecimal(statistics["primeMoney"]) : 0;
                    saleMoney = statistics.ContainsKey("saleMoney") ? Convert.ToDecimal(statistics["saleMoney"]) : 0;
                }
                _hsPage.SupplyCount = supplyCount;
                _hsPage.SupplyWeight = supplyWeight;
                _hsPage.SaleCount = saleCount;
                _hsPage.SaleWeight = saleWeight;
                _hsPage.SaleMoney = saleMoney;
                _hsPage.PrimeMoney = primeMoney;
            } catch (Exception ex) {
                NordeTec.app.App.log.Error(ex.Message);
                NordeTec.app.App.log.Error(ex.StackTrace);
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e) {
            DoClose();
        }

        /// <summary>
        /// Detaches the bindings and clears the list before closing, and activates the owner so it
        /// regains focus.
        /// </summary>
        private void DoClose() {
            PageGrid.DataContext = null;
            XjList.ItemsSource = null;
            HeaderGrid.DataContext = null;
            _observedSupplyBalances.Clear();
            Owner.Activate();
            Close();
        }

        /// <summary>
        /// Enter starts a new search from the first page using the header dates, then puts focus
        /// back in the text box.
        /// </summary>
        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                _hsPage.PageIndex = 0;
                RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime);
                var stb = (TextBox)sender;
                stb.Focus();
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e) {
            _hsPage.PageIndex = 0;
            RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime);
            ((Button)sender).Focus();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e) {
            // Reads the live keyboard state rather than e.Key.
            if (Keyboard.IsKeyDown(Key.Escape)) {
                DoClose();
            }
        }

        /// <summary>
        /// Both paging buttons use the saved range. Going below zero is clamped in RetrieveOrders,
        /// and going past the end returns an empty page that steps back one.
        /// </summary>
        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e) {
            _hsPage.PageIndex--;
            RetrieveOrders(_startTime, _endTime);
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e) {
            _hsPage.PageIndex++;
            RetrieveOrders(_startTime, _endTime);
        }

        //明细
        private void Mmm_Click(object sender, RoutedEventArgs e) {
            var supplyBalance = ((Button)sender).Tag as SupplyBalance;
            if (supplyBalance == null) return;
            DoLoadXjDetail(supplyBalance);
        }

        /// <summary>
        /// Refetches the record by Id before showing it. A record in state 0 is announced and
        /// removed from the list. Otherwise the server copy is written into the row object already
        /// in the collection, so the dialog works on the same instance the list shows. The finally
        /// block also hides the loading window on the exception paths.
        /// </summary>
        private async void DoLoadXjDetail(SupplyBalance observedXj) {
            if (_onLoadingDetail) return;
            try {
                _onLoadingDetail = true;
                if (observedXj == null || string.IsNullOrWhiteSpace(observedXj.Id)) {
                    new MessageWindow("数据异常！", false, false, this).ShowDialog(false);
                    return;
                }
                var header = new Dictionary<string, string> {
                    { "Bellanix-Request-Items", "product" }
                };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Get<SupplyBalance>("/tenant/supply-balances/" + observedXj.Id, header));
                LoadingWindow.Current.Hide();
                if (result.Code == "1") {
                    var remote = result.Data;
                    if (remote == null) return;
                    if (remote.State == 0) {
                        new MessageWindow("该单据已作废！", false, false, this).ShowDialog(false);
                        RemoveAndReload(observedXj);
                        return;
                    }
                    observedXj.RecordedTime = remote.RecordedTime;
                    observedXj.CopyFrom(remote);
                    new XjOrderWindow(this, observedXj).ShowDialog();
                } else {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            } finally {
                LoadingWindow.Current.Hide();
                _onLoadingDetail = false;
            }
        }

        /// <summary>
        /// Removes the first row whose Id matches. Its counts, weights and money are subtracted
        /// from the totals and rounded to two decimals, with null fields counted as zero. The
        /// remaining rows are renumbered from PageIndex * PageSize + 1, and Count is then corrected
        /// for the removal.
        /// </summary>
        public void RemoveAndReload(SupplyBalance supplyBalance) {
            if (supplyBalance == null) return;
            SupplyBalance observedRemoved = null;
            foreach (SupplyBalance sb in _observedSupplyBalances) {
                if (sb.Id == supplyBalance.Id) {
                    observedRemoved = sb;
                    _observedSupplyBalances.Remove(sb);
                    break;
                }
            }
            if (observedRemoved == null) return;
            _hsPage.SupplyCount = MathCalculateUtil.Round(_hsPage.SupplyCount - observedRemoved.SupplyCount.GetValueOrDefault(), 2);
            _hsPage.SupplyWeight = MathCalculateUtil.Round(_hsPage.SupplyWeight - observedRemoved.SupplyWeight.GetValueOrDefault(), 2);
            _hsPage.SaleCount = MathCalculateUtil.Round(_hsPage.SaleCount - observedRemoved.SaleCount.GetValueOrDefault(), 2);
            _hsPage.SaleWeight = MathCalculateUtil.Round(_hsPage.SaleWeight - observedRemoved.SaleWeight.GetValueOrDefault(), 2);
            _hsPage.SaleMoney = MathCalculateUtil.Round(_hsPage.SaleMoney - observedRemoved.SaleMoney.GetValueOrDefault(), 2);
            _hsPage.PrimeMoney = MathCalculateUtil.Round(_hsPage.PrimeMoney - observedRemoved.PrimeMoney.GetValueOrDefault(), 2);
            //重新计算Index
            long startIndex = _hsPage.PageIndex * _hsPage.PageSize + 1;
            foreach (SupplyBalance sb in _observedSupplyBalances) {
                sb.Index = startIndex;
                startIndex++;
            }
            //重新计算页码和页码总数
            if (_hsPage.Count <= _hsPage.PageSize) {
                _hsPage.Count--;
                return;
            }
            // On the page at index TotalPage - 1, once the last row is gone RetrieveOrders gets an
            // empty page, which makes it step back one page and reload.
            if (_hsPage.PageIndex == _hsPage.TotalPage - 1) {
                _hsPage.Count--;
                if (_observedSupplyBalances.Count == 0 && _hsPage.PageIndex >= 0) {
                    RetrieveOrders(_startTime, _endTime);
                }
            } else {
                _hsPage.Count--;
                // On an earlier page a later row slides up to fill the gap. The last shown row's
                // CreatedTimestamp is passed as pt, with zero used when it is null.
                if (_hsPage.Count <= 0) return;
                if (_observedSupplyBalances.Count > 0) {
                    GetOneAndAddToObserved(_observedSupplyBalances.Last().CreatedTimestamp.GetValueOrDefault());
                } else {
                    if (_hsPage.PageIndex <= 0) return;
                    // An emptied page with no row to anchor on moves to the previous page.
                    PreviousPageButton_OnClick(null, null);
                }
            }
        }

        /// <summary>
        /// Asks for a single row with pageSize 1 past the timestamp pt and appends it. It is
        /// numbered after the current last row, or 0 when the list is empty. No request headers are
        /// sent here, so the totals are left untouched.
        /// </summary>
        private async void GetOneAndAddToObserved(long pt) {
            if (_loading) return;
            try {
                _loading = true;
                // The same state and batch type filters as RetrieveOrders, so the appended row
                // matches the list.
                var url = "/tenant/supply-balances/xj?state=1&sortType=desc&pageIndex=1&pageSize=1&st=" + DateTimeUtils.GetDateStartTimestamp(_startTime) +
                          "&et=" + DateTimeUtils.GetDateEndTimestamp(_endTime) + "&pt=" + pt;
                if ((int)XjTypeComboBox.SelectedValue != XjTypeEnum.AllOrderType) url += "&batchState=" + XjTypeComboBox.SelectedValue;
                if (!string.IsNullOrWhiteSpace(_headerModel.Keyword)) {
                    url += "&kw=" + Uri.EscapeDataString(_headerModel.Keyword.Trim());
                }
                var result = await Task.Run(() => ByHttpClient.Get<List<SupplyBalance>>(url));
                if (result.Code == "1") {
                    var retrieveOrders = result.Data;
                    if (retrieveOrders != null && retrieveOrders.Count == 1) {
                        SupplyBalance lastOne = null;
                        if (_observedSupplyBalances.Count > 0) {
                            lastOne = _observedSupplyBalances.Last();
                        }
                        retrieveOrders[0].Index = lastOne != null ? lastOne.Index + 1 : 0;
                        _observedSupplyBalances.Add(retrieveOrders[0]);
                    }
                } else {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            } finally {
                _loading = false;
            }
        }

        /// <summary>
        /// Marks the routed click handled so ancestor handlers don't also react to it, then checks
        /// the permission before opening anything.
        /// </summary>
        private void DoHs_Click(object sender, RoutedEventArgs e) {
            e.Handled = true;
            if(!PermissionEnum.Check(PermissionEnum.DxHs, this)) return;
            var supplyBalance = ((Button)sender).Tag as SupplyBalance;
            if (supplyBalance == null) return;
            OpenHsWindow(supplyBalance);
        }

        /// <summary>
        /// Fetches the batch through its "/hs" path. Only states 1 and 3 continue to the window.
        /// Any other state removes the local batch and its products and pushes the state to pending
        /// sale products, with a message shown only for states 0 and 2. A batch with no products is
        /// reported as a data error. The supplier is built from the row's own fields.
        /// </summary>
        private async void OpenHsWindow(SupplyBalance observedXj) {
            try {
                var batchId = observedXj.SupplyBatchId;
                var header = new Dictionary<string, string> {
                    {"Bellanix-Request-Items", "product,sz"}
                };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Get<SupplyBatch>("/tenant/supplies/batches/" + batchId + "/hs", header));
                LoadingWindow.Current.Hide();
                if (result.Code != "1") {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                var supplyBatch = result.Data;
                if (supplyBatch == null) {
                    new MessageWindow("批次不存在！", false, false, this).ShowDialog(false);
                    return;
                }
                if (supplyBatch.State != 3 && supplyBatch.State != 1) {
                    if (supplyBatch.State == 0) {
                        new MessageWindow("该批次已作废！", false, false, this).ShowDialog(false);
                    } else if (supplyBatch.State == 2) {
                        new MessageWindow("该批次已核算！", false, false, this).ShowDialog(false);
                    }
                    SupplyBatchService.DeleteById(batchId);//本地已删，无效库存
                    ProductService.DeleteBySupplyBatchId(batchId);
                    PendingSaleService.UpdatePendingSaleProductBatchStateByBatchId(batchId, supplyBatch.State);
                    return;
                }
                if (supplyBatch.ProductList == null || supplyBatch.ProductList.Count == 0) {
                    new MessageWindow("数据异常！", false, false, this).ShowDialog(false);
                    return;
                }
                var supplier = new Supplier {
                    Id = observedXj.SupplierId,
                    SupplierCode = observedXj.SupplierCode,
                    SupplierName = observedXj.SupplierName
                };
                new DoHsXjOrderWindow(this, supplyBatch, supplier).ShowDialog();
            } finally {
                LoadingWindow.Current.Hide();
            }
        }

        /// <summary>
        /// Reloads the current page using the header dates, not the saved range.
        /// </summary>
        public void Reload() {
            RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime);
        }

        /// <summary>
        /// 选择月份：查询该月的下架单
        /// </summary>
        private void MonthControl_OnMonthClick(object sender, MonthEventArgs e) {
            // Selecting a month covers day 1 through the model's EndDay. The day bounds are
            // widened to timestamps by DateTimeUtils when the query is built.
            _headerModel.StartTime = new DateTime(e.MonthModel.Year, e.MonthModel.Month, 1);
            _headerModel.EndTime = new DateTime(e.MonthModel.Year, e.MonthModel.Month, e.MonthModel.EndDay);
            _hsPage.PageIndex = 0;
            RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime);
        }
    }
}
