/*
 * A WPF window lists supply balances from the tenant "hs" endpoint, one page at a time, filtered
 * by a date range and an optional keyword, and shows the money totals the server reports. The load
 * on open, search, Enter in the search box, a month pick and the paging buttons all lead into
 * RetrieveOrders, which refills the bound collection. A row click or a row button opens the record
 * through DoLoadDetail. A record the server reports as voided is dropped locally by
 * RemoveAndReload, which fixes the totals, renumbers the rows and refills the page. RetrieveOrders
 * and GetOneAndAddToObserved share _loading, so only one of them runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.hs.model;
using NordeTec.result;
using NordeTec.supply.model;
using NordeTec.customize;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using ListView = System.Windows.Controls.ListView;

namespace NordeTec.hs.window
{
    /// <summary>
    /// HsOrderListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HsOrderListWindow : Window
    {
        /// <summary>
        /// Rows bound to HsList; each item's Index is its 1-based position across all pages, not
        /// within the page.
        /// </summary>
        private readonly ObservableCollection<SupplyBalance> _observedSupplyBalances = new ObservableCollection<SupplyBalance>();
        /// <summary>
        /// Page state bound to PageGrid: zero-based PageIndex, PageSize, total Count and the four
        /// money totals.
        /// </summary>
        private HsPage _hsPage = new HsPage();
        /// <summary>
        /// _startTime, _endTime and _keyword hold the filters of the last query sent, so paging and
        /// refills reuse them even if the header inputs were edited afterwards without searching.
        /// </summary>
        private DateTime _startTime;
        private DateTime _endTime;
        private string _keyword;
        /// <summary>
        /// While this is set, a new RetrieveOrders or GetOneAndAddToObserved call returns at once,
        /// so an overlapping request is dropped rather than queued.
        /// </summary>
        private volatile bool _loading;
        private volatile bool _onLoadingDetail;
        private HeaderModel _headerModel = new HeaderModel();

        public HsOrderListWindow(Window owner)
        {
            InitializeComponent();
            this.Owner = owner;
            _hsPage.Show = Visibility.Hidden;
            PageGrid.DataContext = _hsPage;
            HeaderGrid.DataContext = _headerModel;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // Page size is how many rows of 2.5 times the base font fit in the list; e.g. a height
            // of 500 with font size 16 gives floor(500 / 40) = 12.
            _hsPage.PageSize = (int)Math.Floor(HsList.ActualHeight / (fontSize * 2.5));
            HsList.ItemsSource = _observedSupplyBalances;

            // The call is sent through a pool thread back onto the dispatcher, so RetrieveOrders
            // runs on the UI thread but is not made inside the Loaded handler itself.
            Task.Run(() =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime, _headerModel.Keyword);
                });
            });
        }

        /// <summary>
        /// Fire-and-forget loader: records the query into the fields and the header, clears the
        /// list, fetches one page and fills it. If a page past the first comes back empty, it steps
        /// back one page and calls itself again from finally.
        /// </summary>
        private async void RetrieveOrders(DateTime startTime, DateTime endTime, String keyword)
        {
            if (this._loading) return;
            this._loading = true;
            var bolSuccess = false;
            Result<List<SupplyBalance>> result = null;
            try
            {
                this._headerModel.StartTime = _startTime = startTime;
                this._headerModel.EndTime = _endTime = endTime;
                _headerModel.Keyword = _keyword = keyword;
                _observedSupplyBalances.Clear();
                // Previous on the first page leaves PageIndex at -1; it is clamped here before it
                // is used.
                if (_hsPage.PageIndex < 0)
                    _hsPage.PageIndex = 0;
                LoadingWindow.Current.Show(this);
                // The server's pageIndex is 1-based, so PageIndex 0 is sent as 1; st and et are
                // the start of the first day and the end of the last day.
                var url = "/tenant/supply-balances/hs?sortType=desc" +
                          "&pageIndex=" + (_hsPage.PageIndex + 1) +
                          "&pageSize=" + _hsPage.PageSize +
                          "&st=" + DateTimeUtils.GetDateStartTimestamp(startTime) +
                          "&et=" + DateTimeUtils.GetDateEndTimestamp(endTime);

                if (!String.IsNullOrWhiteSpace(keyword))
                    url += "&kw=" + Uri.EscapeDataString(keyword.Trim());
                // The HTTP call runs on a pool thread; because this method began on the
                // dispatcher, the code after the await resumes on the UI thread and may touch
                // bound objects.
                result = await Task.Run(() =>
                {
                    return ByHttpClient.Get<List<SupplyBalance>>(url,
                        new Dictionary<string, string>(1)
                        {
                            {"Bellanix-Query-Stat", "1"},
                            {"Bellanix-Request-Items", "product"}
                        },
                        true);
                });
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    ResetTotalInfo(result.Statistics);
                    // An empty page past the first means the index overshot, e.g. after Next on
                    // the last page: PageIndex 3 drops to 2 and bolSuccess makes finally reload.
                    if (result.Data == null || result.Data.Count == 0)
                    {
                        if (_hsPage.PageIndex > 0)
                        {
                            _hsPage.PageIndex--;
                            bolSuccess = true;
                        }
                        else
                            _hsPage.Count = result.Total;
                    }
                    else
                    {
                        _hsPage.Count = result.Total;
                        // Numbering continues from earlier pages: with PageIndex 2 and PageSize 12
                        // the first row gets Index 25.
                        var index = _hsPage.PageIndex * _hsPage.PageSize + 1;
                        _observedSupplyBalances.Clear();
                        foreach (var supplyBalance in result.Data)
                        {
                            supplyBalance.Index = index;
                            this._observedSupplyBalances.Add(supplyBalance);
                            index++;
                        }
                    }
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                // The flag is cleared before the recursive reload, otherwise the guard at the top
                // would drop that call.
                _loading = false;
                if (bolSuccess)
                    this.RetrieveOrders(startTime, endTime, keyword);
                this.Focus();
            }
        }


        private void ResetTotalInfo(Dictionary<string, object> statistics)
        {
            try
            {
                // All four values are converted before any is assigned, so a value that fails
                // conversion leaves every total at its previous value. A null dictionary or a
                // missing key gives zero.
                var saleMoney = (decimal)0;
                var dxMoney = (decimal)0;
                var szMoney = (decimal)0;
                var hsMoney = (decimal)0;
                if (statistics != null)
                {
                    saleMoney = statistics.ContainsKey("saleMoney") ? Convert.ToDecimal(statistics["saleMoney"]) : new decimal(0);
                    dxMoney = statistics.ContainsKey("dxMoney") ? Convert.ToDecimal(statistics["dxMoney"]) : new decimal(0);
                    szMoney = statistics.ContainsKey("szMoney") ? Convert.ToDecimal(statistics["szMoney"]) : new decimal(0);
                    hsMoney = statistics.ContainsKey("hsMoney") ? Convert.ToDecimal(statistics["hsMoney"]) : new decimal(0);
                }
                _hsPage.SaleMoney = saleMoney;
                _hsPage.DxMoney = dxMoney;
                _hsPage.SzMoney = szMoney;
                _hsPage.HsMoney = hsMoney;
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        private void SupplyOrderListBox_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem may be null, e.g. when the click lands on empty space; DoLoadDetail
            // shows a message for that case.
            var observedHs = (SupplyBalance)HsList.SelectedItem;
            this.DoLoadDetail(observedHs);
        }

        private void Mmm_Click(object sender, RoutedEventArgs e)
        {
            var observedHs = ((Button)sender).Tag as SupplyBalance;
            if (observedHs == null) return;
            this.DoLoadDetail(observedHs);
        }

        /// <summary>
        /// Fetches the full record with its product and sz items. State 0 means voided: the user is
        /// told and the row is removed. Otherwise the row takes the fetched data and the order
        /// window opens modally. The finally block hides the loading window and clears the guard on
        /// every path, including the early returns.
        /// </summary>
        private async void DoLoadDetail(SupplyBalance observedHs)
        {
            if (this._onLoadingDetail) return;
            this._onLoadingDetail = true;
            try
            {
                // This early return still runs finally, so the guard is released.
                if (observedHs == null || string.IsNullOrWhiteSpace(observedHs.Id))
                {
                    new MessageWindow("数据异常！", false, false, this).ShowDialog(false, true, 0);
                    return;
                }
                LoadingWindow.Current.Show(this);
                Result<SupplyBalance> result = await Task.Run(() =>
                {
                    return ByHttpClient.Get<SupplyBalance>("/tenant/supply-balances/" + observedHs.Id,
                        new Dictionary<string, string>(2)
                        {
                            {"Bellanix-Request-Items", "product,sz"}
                        },
                        true);
                });
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    var supplyBalance = result.Data;
                    if (supplyBalance != null)
                    {
                        if (supplyBalance.State == 0)
                        {
                            new MessageWindow("该单据已作废！", false, false, this).ShowDialog(false, true, 0);
                            this.RemoveAndReload(observedHs);
                            return;
                        }
                        // The list row receives the fresh data before the dialog opens, so the row
                        // shows it after the dialog closes.
                        observedHs.CopyFrom(supplyBalance);
                        new HsOrderWindow(this, supplyBalance).ShowDialog();
                    }
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                LoadingWindow.Current.Hide();
                this._onLoadingDetail = false;
            }
        }

        /// <summary>
        /// Drops the row with the same Id, subtracts its amounts from the totals rounded to 2
        /// places, renumbers the rows, lowers Count by one and then refills the page depending on
        /// where it sits.
        /// </summary>
        public void RemoveAndReload(SupplyBalance supplyBalance)
        {
            if (supplyBalance == null) return;

            SupplyBalance oldSupplyBalance = null;
            foreach (var o in this._observedSupplyBalances)
            {
                if (o.Id == supplyBalance.Id)
                {
                    oldSupplyBalance = o;
                    // The loop breaks right after Remove, so the collection is never enumerated
                    // again after it changes, which would throw.
                    this._observedSupplyBalances.Remove(o);
                    break;
                }
            }
            // An Id not on this page changes nothing, including the totals and Count.
            if (oldSupplyBalance == null) return;

            this._hsPage.SaleMoney = MathCalculateUtil.Round(this._hsPage.SaleMoney - oldSupplyBalance.SaleMoney.GetValueOrDefault(), 2);
            this._hsPage.DxMoney = MathCalculateUtil.Round(this._hsPage.DxMoney - oldSupplyBalance.DxMoney.GetValueOrDefault(), 2);
            this._hsPage.SzMoney = MathCalculateUtil.Round(this._hsPage.SzMoney - oldSupplyBalance.SzMoney.GetValueOrDefault(), 2);
            this._hsPage.HsMoney = MathCalculateUtil.Round(this._hsPage.HsMoney - oldSupplyBalance.HsMoney.GetValueOrDefault(), 2);

            //重排前端序号
            var index = _hsPage.PageIndex * _hsPage.PageSize + 1;
            foreach (var o in this._observedSupplyBalances)
            {
                o.Index = index;
                index++;
            }

            // Everything fits on one page, so no row has to move in from another page.
            if (_hsPage.Count <= _hsPage.PageSize)
                this._hsPage.Count = this._hsPage.Count - 1;
            else if (this._hsPage.PageIndex == this._hsPage.TotalPage - 1)
            {
                this._hsPage.Count = this._hsPage.Count - 1;
                // The last page is now empty: the reload asks for the same index, gets no data and
                // steps back a page.
                if (this._observedSupplyBalances.Count == 0 && _hsPage.PageIndex >= 0)
                {
                    this.RetrieveOrders(this._startTime, this._endTime, this._keyword);
                }
            }
            else
            {
                this._hsPage.Count = this._hsPage.Count - 1;
                if (_hsPage.Count > 0)
                {
                    if (this._observedSupplyBalances.Count > 0)
                    {
                        // On a middle page the gap is filled with the next record after the
                        // current last row, keyed by its CreatedTimestamp.
                        GetOneAndAddToObserved(_observedSupplyBalances.Last().CreatedTimestamp.GetValueOrDefault());
                    }
                    else
                    {
                        // The page emptied with records still on other pages, so the previous page
                        // is loaded.
                        if (_hsPage.PageIndex > 0)
                            this.PreviousPageButton_OnClick(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Requests a single record (page 1, size 1) under the saved filters, with pt set to the
        /// given timestamp, and appends it. It shares _loading with RetrieveOrders, so during a
        /// page load it does nothing, and it shows no loading window.
        /// </summary>
        private async void GetOneAndAddToObserved(long pt)
        {
            if (this._loading) return;
            this._loading = true;
            try
            {
                var url = "/tenant/supply-balances/hs?sortType=desc" +
                          "&pageIndex=1" +
                          "&pageSize=1" +
                          "&st=" + DateTimeUtils.GetDateStartTimestamp(_startTime) +
                          "&et=" + DateTimeUtils.GetDateEndTimestamp(_endTime) +
                          "&pt=" + pt;

                if (!String.IsNullOrWhiteSpace(_keyword))
                    url += "&kw=" + Uri.EscapeDataString(_keyword.Trim());

                Result<List<SupplyBalance>> result = await Task.Run(() =>
                {
                    return ByHttpClient.Get<List<SupplyBalance>>(url, null, true);
                });
                if (result.Code == "1")
                {
                    var items = result.Data;
                    // Only an answer of exactly one item is used; an empty answer leaves the page
                    // one row short.
                    if (items != null && items.Count == 1)
                    {
                        SupplyBalance li = null;

                        if (_observedSupplyBalances.Count > 0)
                        {
                            li = _observedSupplyBalances.Last();
                        }

                        // The new row follows on from the last one, e.g. last Index 24 gives 25.
                        items[0].Index = li == null ? 0 : li.Index + 1;
                        this._observedSupplyBalances.Add(items[0]);

                    }
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                this._loading = false;
            }
        }

        /// <summary>
        /// RemoveAndReload also calls this with null arguments; neither argument is read. Going
        /// below 0 is clamped in RetrieveOrders.
        /// </summary>
        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            this._hsPage.PageIndex = this._hsPage.PageIndex - 1;
            this.RetrieveOrders(_startTime, _endTime, this._keyword);
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // No upper bound here; an index past the last page comes back empty and RetrieveOrders
            // steps back.
            this._hsPage.PageIndex = this._hsPage.PageIndex + 1;
            this.RetrieveOrders(_startTime, _endTime, this._keyword);
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // A new search always starts from the first page and takes its filters from the header
            // inputs.
            _hsPage.PageIndex = 0;
            this.RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime, _headerModel.Keyword);
            ((Button)sender).Focus();
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _hsPage.PageIndex = 0;
                this.RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime, _headerModel.Keyword);
                var textBox = (TextBox)sender;
                textBox.Focus();
            }
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads the live key state instead of e.Key, so Escape held while any key event
            // arrives closes the window.
            if (Keyboard.IsKeyDown(Key.Escape))
                this.DoClose();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.DoClose();
        }

        private void DoClose()
        {
            // Bindings are detached and the rows cleared before closing, and the owner is
            // activated so focus goes back to it.
            PageGrid.DataContext = null;
            HsList.ItemsSource = null;
            HeaderGrid.DataContext = null;
            this._observedSupplyBalances.Clear();
            this.Owner.Activate();
            this.Close();
        }

        /// <summary>
        /// 选择月份：查询该月的核算单
        /// </summary>
        private void MonthControl_OnMonthClick(object sender, MonthEventArgs e)
        {
            // The month runs from day 1 to EndDay; the end date is widened to the end of that day
            // when the URL is built.
            _headerModel.StartTime = new DateTime(e.MonthModel.Year, e.MonthModel.Month, 1);
            _headerModel.EndTime = new DateTime(e.MonthModel.Year, e.MonthModel.Month, e.MonthModel.EndDay);
            _hsPage.PageIndex = 0;
            this.RetrieveOrders(_headerModel.StartTime, _headerModel.EndTime, _headerModel.Keyword);
        }

        /// <summary>
        /// 帮助
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new HsHelpWindow(this).ShowDialog();
        }

        public delegate void HsOrdersReload();
    }
}
