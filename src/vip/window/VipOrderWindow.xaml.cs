/*
 * Lists a customer's documents for a date range one page at a time, together with the customer's
 * balance, and offers refunds and narrower lists. Every query goes through RetrieveOrders. It
 * builds a GET URL from the customer, page, dates, keyword and the subclass Filter, runs the
 * request off the UI thread, and refills the shared collection. Selection, search, paging, closed
 * dialogs and refunds all reset or move the page and then call it. A subclass passes one customer,
 * which locks the combo box and hides the button panel, and overrides Filter to narrow the query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.account.window;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.pay.model;
using NordeTec.print.utils;
using NordeTec.sale.model;
using NordeTec.sale.window;
using NordeTec.vip.model;
using NordeTec.vip.service;

namespace NordeTec.vip.window
{
    /// <summary>
    /// 客户单据：选中客户在日期范围内的单据 (分页) 和余额；子类只看该客户的部分单据
    /// </summary>
    public partial class VipOrderWindow : Window
    {
        /// <summary>
        /// Bound to SaleList in Window_OnLoaded, and cleared then refilled on every query that
        /// passes the guard, so it holds only the current page.
        /// </summary>
        private readonly ObservableCollection<Sale> _observedSales = new ObservableCollection<Sale>();
        private readonly ByPage _page = new ByPage();
        private readonly HeaderModel _headerModel = new HeaderModel();
        private Vip _vip;
        /// <summary>
        /// The balance from the last successful query; it is used by the refund check and as the
        /// fallback base after a refund.
        /// </summary>
        private decimal _balance;
        /// <summary>
        /// Guards RetrieveOrders against overlapping calls: a call made while one is loading
        /// returns at once and is dropped, not queued.
        /// </summary>
        private volatile bool _loading;

        public VipOrderWindow(Window owner) : this(owner, null)
        {
        }

        /// <summary>
        /// vip 不为空时只看这个客户 (子类)：不能换客户，也没有退款和其他列表的按钮
        /// </summary>
        protected VipOrderWindow(Window owner, Vip vip)
        {
            InitializeComponent();
            this.Owner = owner;
            PageGrid.DataContext = _page;
            HeaderGrid.DataContext = _headerModel;
            // The public constructor lists every customer except the one whose VipCode is "0000";
            // a subclass gets a one-item list.
            VipComboBox.ItemsSource = vip == null ? VipService.SelectAll().FindAll(v => v.VipCode != "0000") : new List<Vip> { vip };
            if (vip != null)
            {
                VipComboBox.IsEnabled = false;
                ButtonPanel.Visibility = Visibility.Collapsed;
            }
            // Selecting index 0 fires SelectionChanged, which sets _vip; IsLoaded is still false
            // at that point, so no query runs until Window_OnLoaded.
            VipComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 子类追加的查询条件 (如 "&amp;documentType=HYQK")
        /// </summary>
        protected virtual string Filter => "";

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // PageSize comes from the list height: 600 px at font size 16 gives floor(600 / 40) =
            // 15 rows, and any partial row is dropped.
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // 每行约 2.5 倍字号高
            _page.PageSize = (int)Math.Floor(SaleList.ActualHeight / (fontSize * 2.5));
            SaleList.ItemsSource = _observedSales;
            // Reload is queued on the dispatcher rather than called here, so it runs after this
            // handler returns.
            Dispatcher.BeginInvoke(new Action(Reload));
        }

        /// <summary>
        /// 按当前条件重新查询当前页和余额
        /// </summary>
        public void Reload()
        {
            RetrieveOrders();
        }

        /// <summary>
        /// 单据作废后：先从列表中去掉，再重新查询
        /// </summary>
        public void RemoveAndReload(Sale sale)
        {
            // The row is matched by Id, so a different Sale object with the same Id still finds
            // it; the removal stands even if RetrieveOrders returns early because a load is
            // already running.
            var old = _observedSales.FirstOrDefault(o => o.Id == sale.Id);
            if (old != null) _observedSales.Remove(old);
            RetrieveOrders();
        }

        private async void RetrieveOrders()
        {
            if (_loading || _vip == null) return;
            _loading = true;
            // Set when an empty page forces a move back. The repeat query runs in finally after
            // _loading is cleared, because otherwise the guard would drop it.
            var stepBack = false;
            try
            {
                _observedSales.Clear();
                LoadingWindow.Current.Show(this);
                // pageIndex 从 1 开始；st、et 为开始日期 00:00:00 到结束日期 23:59:59 的时间戳
                var url = "/tenant/sales?vipId=" + _vip.Id +
                          "&pageIndex=" + (_page.PageIndex + 1) +
                          "&pageSize=" + _page.PageSize +
                          "&st=" + DateTimeUtils.GetDateStartTimestamp(_headerModel.StartTime) +
                          "&et=" + DateTimeUtils.GetDateEndTimestamp(_headerModel.EndTime) + Filter;
                if (!string.IsNullOrWhiteSpace(_headerModel.Keyword))
                    url += "&kw=" + Uri.EscapeDataString(_headerModel.Keyword.Trim());
                // The HTTP call runs on a pool thread, and the await resumes on the UI thread,
                // where the collection and text blocks are updated.
                var result = await Task.Run(() => ByHttpClient.Get<List<Sale>>(url));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // 余额以服务端为准，没有时用本地的
                    _balance = result.Others != null && result.Others.ContainsKey("accountBalance")
                        ? Convert.ToDecimal(result.Others["accountBalance"])
                        : VipService.SelectAccountBalance(_vip.Id);
                    BalanceTextBlock.Text = "余额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(_balance, 2);
                    // Example: voiding the only row on page index 2 leaves that page empty, so the
                    // index drops to 1 and the query repeats. On page 0, an empty result just
                    // shows an empty list, with Count set from Total.
                    if ((result.Data == null || result.Data.Count == 0) && _page.PageIndex > 0)
                    {
                        // 当前页已空 (如最后一条已作废)：退回上一页再查
                        _page.PageIndex--;
                        stepBack = true;
                    }
                    else
                    {
                        _page.Count = result.Total;
                        // Data may be null on success; the null-conditional call then adds
                        // nothing.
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
                if (stepBack)
                    RetrieveOrders();
            }
        }

        private void VipComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _vip = VipComboBox.SelectedItem as Vip;
            // Before the window loads, only _vip is kept; the first query comes from
            // Window_OnLoaded.
            if (!IsLoaded) return;
            _page.PageIndex = 0;
            RetrieveOrders();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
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

        /// <summary>
        /// 按单据类型打开单据：历史欠款、退款、结算 (本次付款的单据)、销售/退货
        /// </summary>
        private void Detail_Click(object sender, RoutedEventArgs e)
        {
            var sale = ((Button)sender).Tag as Sale;
            if (sale == null) return;
            // A null DocumentType becomes empty, so no prefix or equality test matches and no
            // window opens.
            var documentType = sale.DocumentType ?? "";
            // HYQK, XS and XT match by prefix, while HYTK, HYJS and HYXDJS match by equality. The
            // sales list opens with Show, so unlike the other three dialogs it does not block this
            // window.
            if (documentType.StartsWith(DocumentTypeEnum.HYQK_CODE))
                new QkOrderWindow(this, sale).ShowDialog();
            else if (documentType == DocumentTypeEnum.HYTK_CODE)
                new TkOrderWindow(this, sale).ShowDialog();
            else if (documentType == DocumentTypeEnum.HYJS_CODE || documentType == DocumentTypeEnum.HYXDJS_CODE)
                new SalePayListPopupWindow(this, sale.Id).ShowDialog();
            else if (documentType.StartsWith(DocumentTypeEnum.XS_CODE) || documentType.StartsWith(DocumentTypeEnum.XT_CODE))
                new PaySaleListWindow(this, sale).Show();
        }

        /// <summary>
        /// 退款：退还客户的余额
        /// </summary>
        private void Tk_Click(object sender, RoutedEventArgs e)
        {
            if (_vip == null) return;
            if (!PermissionEnum.Check(PermissionEnum.VipJs, this)) return;
            // _balance holds the value from the last query; zero or less means there is nothing to
            // refund.
            if (_balance <= 0)
            {
                new MessageWindow("该客户没有可退的余额！", false, false, this, MessageType.Info).ShowDialog(false, true);
                return;
            }
            var tkConfirmWindow = new TkConfirmWindow(this, _balance, true, _vip.Id);
            // DoTk runs when the confirm window raises ConfirmButtonClick, receiving the chosen
            // pay mode, amount, note and print choice.
            tkConfirmWindow.ConfirmButtonClick += DoTk;
            tkConfirmWindow.ShowDialog();
        }

        private async void DoTk(string payMode, decimal money, string desc, bool isPrint)
        {
            try
            {
                // 退款单的金额为负 (退给客户)
                var postSale = new PostSale
                {
                    DocumentType = DocumentTypeEnum.HYTK_CODE,
                    VipId = _vip.Id,
                    RealMoney = -money,
                    OrderPayMoney = -money,
                    PayList = new List<PostPay> { new PostPay { PayMode = payMode, Money = -money } },
                    Description = desc.GetNullIfNullOrWhiteSpaceAndTrim(),
                };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Post<Sale>("/tenant/sales", postSale));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // Example: with no accountBalance in Others, a balance of 100 and a refund of
                    // 30 give 70.
                    var balance = result.Others != null && result.Others.ContainsKey("accountBalance")
                        ? Convert.ToDecimal(result.Others["accountBalance"])
                        : _balance - money;
                    // 本地的客户余额也改为退款后的
                    SqliteHelper.Instance.Update(new Vip { Id = _vip.Id, AccountBalance = balance });
                    if (isPrint && result.Data != null && PrintUtils.CanPrint(this))
                        PrintUtils.PrintVipJs(result.Data, balance, true);
                    new MessageWindow("退款成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                    // Reload queries again, so _balance and the shown text take the new value.
                    Reload();
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                LoadingWindow.Current.Hide();
            }
        }

        private void HistorySz_Click(object sender, RoutedEventArgs e)
        {
            if (_vip != null) ShowList(new VipHistorySzListWindow(this, _vip));
        }

        private void Recharge_Click(object sender, RoutedEventArgs e)
        {
            if (_vip != null) ShowList(new VipRechargeOrderListWindow(this, _vip));
        }

        private void Sz_Click(object sender, RoutedEventArgs e)
        {
            if (_vip != null) ShowList(new VipSzWindow(this, _vip));
        }

        private void Dz_Click(object sender, RoutedEventArgs e)
        {
            if (_vip != null) ShowList(new VipDzWindowOld(this, _vip));
        }

        /// <summary>
        /// 打开只看部分单据的列表，关闭后刷新本列表 (其中可能作废了单据)
        /// </summary>
        private void ShowList(VipOrderWindow window)
        {
            // ShowDialog blocks until the narrower list closes; reloading afterwards picks up any
            // documents voided in it.
            window.ShowDialog();
            Reload();
        }
    }
}
