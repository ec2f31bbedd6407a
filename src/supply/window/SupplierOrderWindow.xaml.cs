/*
 * Lists the selected supplier's balance documents for a date range one page at a time and shows
 * the supplier's account balance. Clicking a document opens a window chosen by its type.
 * RetrieveOrders is the single query path. Loading, supplier change, search, the paging buttons
 * and Reload all set or move _byPage.PageIndex first and then call it. It builds the URL from the
 * supplier, page, dates and the overridable DocumentTypes, fetches off the UI thread, and refills
 * the bound collection and _accountBalance, which the settle dialog is seeded from. Three volatile
 * flags stop a second query, detail load or settle request from starting while one is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.print.utils;
using NordeTec.result;
using NordeTec.supply.model;
using NordeTec.supply.service;

namespace NordeTec.supply.window
{
    /// <summary>
    /// 货主单据：选定货主在时间段内的单据 (分页) 和货款余额，点单据按类型打开结算单、平账单或上架单的付款记录
    /// </summary>
    public partial class SupplierOrderWindow : Window
    {
        /// <summary>
        /// Rows bound to the list view from Window_OnLoaded onward. It is protected so the derived
        /// list window can drop a row by Id before reloading.
        /// </summary>
        protected readonly ObservableCollection<SupplyBalance> _observedSupplyBalances = new ObservableCollection<SupplyBalance>();
        /// <summary>
        /// Paging state bound to PageGrid. PageIndex is zero-based, PageSize is derived from the
        /// list height on load, and Count is the server's total.
        /// </summary>
        private readonly ByPage _byPage = new ByPage();
        /// <summary>
        /// Start and end dates bound to HeaderGrid. Every query reads them, and the protected
        /// constructor copies them from the owning window.
        /// </summary>
        protected readonly HeaderModel _headerModel = new HeaderModel();
        /// <summary>
        /// Set while RetrieveOrders runs, so a call that arrives meanwhile returns at once without
        /// querying.
        /// </summary>
        private volatile bool _loading;
        /// <summary>
        /// Shared by DoLoadDetail and Modify_Click, so only one of the two fetches can run at a
        /// time.
        /// </summary>
        private volatile bool _onLoadingDetail;
        /// <summary>
        /// Set while DoTk's request is in flight, so a repeated confirm does not post a second
        /// document.
        /// </summary>
        private volatile bool _isOnTk;

        /// <summary>
        /// 当前货主的货款余额 (随列表刷新)
        /// </summary>
        protected decimal _accountBalance;

        /// <summary>
        /// Setting SelectedIndex here raises SelectionChanged before the window is loaded; the
        /// handler ignores it, so the first query comes from Window_OnLoaded.
        /// </summary>
        public SupplierOrderWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            PageGrid.DataContext = _byPage;
            HeaderGrid.DataContext = _headerModel;
            SupplierComboBox.ItemsSource = SupplierService.SelectAll();
            SupplierComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 从货主单据打开：同一货主、同一时间段
        /// </summary>
        protected SupplierOrderWindow(SupplierOrderWindow owner) : this((Window)owner)
        {
            // Copies the owner's supplier and dates before loading, so the first query uses the
            // owner's filter. The SelectionChanged this raises is ignored because the window is
            // not loaded yet.
            SupplierComboBox.SelectedValue = owner.SupplierComboBox.SelectedValue;
            _headerModel.StartTime = owner._headerModel.StartTime;
            _headerModel.EndTime = owner._headerModel.EndTime;
            ListButtonPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 只列这些单据类型 (逗号分隔的编码)，null 为全部
        /// </summary>
        protected virtual string DocumentTypes
        {
            // Null adds no documentTypes parameter to the query.
            get { return null; }
        }

        protected Supplier SelectedSupplier
        {
            // Null when nothing is selected, which every action checks before it proceeds.
            get { return SupplierComboBox.SelectedItem as Supplier; }
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // PageSize is computed after layout so ActualHeight is known. Example: a list height
            // of 500 with a font size of 16 gives floor(500 / 40) = 12 rows.
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // 每行约为字号的 2.5 倍
            _byPage.PageSize = (int)Math.Floor(SupplyBalanceListView.ActualHeight / (fontSize * 2.5));
            SupplyBalanceListView.ItemsSource = _observedSupplyBalances;
            // The query is dispatched back to the UI thread through Task.Run and
            // Dispatcher.Invoke, so the Loaded handler returns before the query starts.
            Task.Run(() =>
            {
                Dispatcher.Invoke(RetrieveOrders);
            });
        }

        /// <summary>
        /// 重新查询当前页
        /// </summary>
        public void Reload()
        {
            // Public so windows opened from here, such as SupplyWindow, can refresh the current
            // page after a change.
            RetrieveOrders();
        }

        private async void RetrieveOrders()
        {
            var supplier = SelectedSupplier;
            // When refused here the flag is left untouched, so a running query is not affected.
            if (supplier == null || _loading) return;
            _loading = true;
            var retry = false;
            try
            {
                // Cleared before the request, so the old page is not shown while loading and the
                // list stays empty if the request fails.
                _observedSupplyBalances.Clear();
                LoadingWindow.Current.Show(this);
                // PageIndex 从 0 开始，服务端从 1 开始
                var url = "/tenant/supply-balances?sortType=desc" +
                          "&supplierId=" + supplier.Id +
                          "&pageIndex=" + (_byPage.PageIndex + 1) +
                          "&pageSize=" + _byPage.PageSize +
                          "&st=" + DateTimeUtils.GetDateStartTimestamp(_headerModel.StartTime) +
                          "&et=" + DateTimeUtils.GetDateEndTimestamp(_headerModel.EndTime);
                // The value is appended as is, so the derived window's comma-joined codes arrive
                // as one parameter.
                if (DocumentTypes != null)
                    url += "&documentTypes=" + DocumentTypes;
                // The HTTP call runs on the thread pool; the await resumes on the UI thread, so
                // the collection and text blocks are updated there.
                var result = await Task.Run(() => ByHttpClient.Get<List<SupplyBalance>>(url));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // The balance is refreshed on every successful response, including an empty
                    // page.
                    _accountBalance = AccountBalanceOf(result.Others, supplier.Id);
                    AccountBalanceTextBlock.Text = "货款余额:" + _accountBalance.RoundAsStringWithDecimalExactly(2);
                    if (result.Data == null || result.Data.Count == 0)
                    {
                        // 当前页已空 (如最后一条被作废)：退回上一页再查
                        if (_byPage.PageIndex > 0)
                        {
                            _byPage.PageIndex--;
                            retry = true;
                        }
                        else
                            _byPage.Count = result.Total;
                    }
                    else
                    {
                        _byPage.Count = result.Total;
                        // Row numbers continue across pages: with PageIndex 2 and PageSize 12 the
                        // first row shows 25.
                        var index = _byPage.PageIndex * _byPage.PageSize + 1;
                        foreach (var supplyBalance in result.Data)
                        {
                            supplyBalance.Index = index;
                            _observedSupplyBalances.Add(supplyBalance);
                            index++;
                        }
                    }
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                // Hides the loading window again in case the request threw before the Hide inside
                // the try.
                LoadingWindow.Current.Hide();
                _loading = false;
                // Runs only after _loading is reset, so the repeated query passes the guard.
                if (retry)
                    RetrieveOrders();
            }
        }

        /// <summary>
        /// 服务端返回的货款余额 (others.accountBalance)，没有时为本地的货款余额
        /// </summary>
        protected static decimal AccountBalanceOf(Dictionary<string, object> others, string supplierId)
        {
            // The server's value wins when the response carries one; otherwise the balance is read
            // locally through SupplierService.
            if (others != null && others.ContainsKey("accountBalance"))
                return Convert.ToDecimal(others["accountBalance"]);
            return SupplierService.SelectAccountBalance(supplierId);
        }

        private void SupplyBalanceListView_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem is null after a click on empty space, and DoLoadDetail ignores null.
            DoLoadDetail(SupplyBalanceListView.SelectedItem as SupplyBalance);
        }

        /// <summary>
        /// 取单据的最新数据，按类型打开：结算、选单结算、预付为结算单，平账为平账单，上架为其付款记录
        /// </summary>
        private async void DoLoadDetail(SupplyBalance observed)
        {
            if (observed == null || _onLoadingDetail) return;
            _onLoadingDetail = true;
            try
            {
                LoadingWindow.Current.Show(this);
                // Fetches the document again by Id so the window opens on current server data
                // rather than the list row.
                var result = await Task.Run(() => ByHttpClient.Get<SupplyBalance>("/tenant/supply-balances/" + observed.Id));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                var supplyBalance = result.Data;
                if (supplyBalance == null) return;
                // State 0 shows a message and reloads the page instead of opening a window.
                if (supplyBalance.State == 0)
                {
                    new MessageWindow("该单据已作废！", false, false, this).ShowDialog(false, true, 0);
                    Reload();
                    return;
                }
                observed.CopyFrom(supplyBalance);
                // Types not listed here open nothing. The three codes open the settle window, GSTK
                // opens the tk window, and JH opens the pay-record popup with the document Id.
                switch (supplyBalance.DocumentType)
                {
                    case DocumentTypeEnum.GSJS_CODE:
                    case DocumentTypeEnum.GSXDJS_CODE:
                    case DocumentTypeEnum.GSYF_CODE:
                        new SupplierJsOrderWindow(this, supplyBalance).ShowDialog();
                        break;
                    case DocumentTypeEnum.GSTK_CODE:
                        new SupplierTkOrderWindow(this, supplyBalance).ShowDialog();
                        break;
                    case DocumentTypeEnum.JH_CODE:
                        new SupplyPayListPopupWindow(this, supplyBalance.Id).ShowDialog();
                        break;
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _onLoadingDetail = false;
            }
        }

        /// <summary>
        /// 平账：按当前货款余额开平账单
        /// </summary>
        private void Tk_Click(object sender, RoutedEventArgs e)
        {
            var supplier = SelectedSupplier;
            if (supplier == null) return;
            // Returns without opening the dialog when the permission check fails.
            if (!PermissionEnum.Check(PermissionEnum.SupplierJs, this)) return;
            // The dialog starts from the balance of the last query. The callback captures this
            // supplier, so changing the combo box later does not redirect the request.
            var window = new TkConfirmWindow(this, _accountBalance, false, supplier.Id);
            window.ConfirmButtonClick += (payMode, money, desc, isPrint) => DoTk(supplier, payMode, money, desc, isPrint);
            window.ShowDialog();
        }

        private async void DoTk(Supplier supplier, string payMode, decimal money, string desc, bool isPrint)
        {
            // Ignores a second confirm while the first post is in flight.
            if (_isOnTk) return;
            _isOnTk = true;
            try
            {
                var postSupplyBalance = new PostSupplyBalance
                {
                    SupplierId = supplier.Id,
                    DocumentType = DocumentTypeEnum.GSTK.Code,
                    PayModes = payMode,
                    PayMoney = money,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                Result<SupplyBalance> result = await Task.Run(() => ByHttpClient.Post<SupplyBalance>("/tenant/supply-balances", postSupplyBalance));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    new MessageWindow("平账成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                    // Prints only when asked, when a document came back and when
                    // PrintUtils.CanPrint allows it. The balance comes from the response's Others,
                    // with the local value as fallback.
                    if (isPrint && result.Data != null && PrintUtils.CanPrint(this))
                        PrintUtils.PrintSupplierJs(result.Data, AccountBalanceOf(result.Others, supplier.Id));
                    // Reloads so the new document and the new balance appear.
                    Reload();
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnTk = false;
            }
        }

        /// <summary>
        /// 上架：为当前货主开上架单
        /// </summary>
        private void Supply_Click(object sender, RoutedEventArgs e)
        {
            var supplier = SelectedSupplier;
            if (supplier == null) return;
            if (!PermissionEnum.Check(PermissionEnum.Supply, this)) return;
            // After a successful submit, SupplyWindow calls Reload on this window.
            new SupplyWindow(this, supplier).ShowDialog();
        }

        /// <summary>
        /// 修改上架单：读取上架单，在上架窗口中修改
        /// </summary>
        private async void Modify_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag holds the row, and its Id is used as the supply Id.
            var supplyBalance = ((FrameworkElement)sender).Tag as SupplyBalance;
            var supplier = SelectedSupplier;
            if (supplyBalance == null || supplier == null || _onLoadingDetail) return;
            // Editing needs both the supply and the order-edit permission.
            if (!PermissionEnum.Check(PermissionEnum.Supply, this) || !PermissionEnum.Check(PermissionEnum.OrderEdit, this)) return;
            _onLoadingDetail = true;
            try
            {
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Get<Supply>("/tenant/supplies/" + supplyBalance.Id));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                if (result.Data == null) return;
                // Passing the fetched Supply puts SupplyWindow in edit mode, which submits with
                // PUT.
                new SupplyWindow(this, supplier, result.Data).ShowDialog();
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _onLoadingDetail = false;
            }
        }

        private void Recharge_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedSupplier == null) return;
            // The new window receives this one as owner, and its constructor copies the supplier
            // and dates from it.
            new SupplierRechargeOrderListWindow(this).ShowDialog();
        }

        private void Dz_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedSupplier == null) return;
            new SupplierDzWindowOld(this).ShowDialog();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new SupplierListHelpWindow(this).ShowDialog();
        }

        private void SupplierComboBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Ignores changes made before load, such as the constructor's initial selection.
            if (!IsLoaded) return;
            // A different supplier starts again from the first page.
            _byPage.PageIndex = 0;
            RetrieveOrders();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // 新的查询从第一页开始
            _byPage.PageIndex = 0;
            RetrieveOrders();
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            _byPage.PageIndex = _byPage.PageIndex - 1;
            RetrieveOrders();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            _byPage.PageIndex = _byPage.PageIndex + 1;
            RetrieveOrders();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads the current keyboard state rather than e.Key.
            if (Keyboard.IsKeyDown(Key.Escape))
                DoClose();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void DoClose()
        {
            // Detaches bindings and empties the collection before closing.
            PageGrid.DataContext = null;
            HeaderGrid.DataContext = null;
            SupplyBalanceListView.ItemsSource = null;
            _observedSupplyBalances.Clear();
            // Activates the owner before closing so focus returns to it.
            Owner.Activate();
            Close();
        }
    }
}
