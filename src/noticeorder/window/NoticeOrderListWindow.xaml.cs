/*
 * Lists notice orders fetched from the server one page at a time for the header's date range, and
 * reprints any of them. The page size is set once on load from the list's rendered height. Each
 * search or page change calls RetrieveOrders. It clears the rows, requests one page on a worker
 * thread, stores the server's total in the ByPage model bound to the page controls, and wraps each
 * order in a NoticeOrderWrapper with ready-made display strings.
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
using NordeTec.common.model;
using NordeTec.confirm.window;
using NordeTec.noticeorder.model;
using NordeTec.noticeorder.service;
using NordeTec.print.utils;

namespace NordeTec.noticeorder.window
{
    /// <summary>
    /// 网单：按日期在线分页查询通知单，可补打
    /// </summary>
    public partial class NoticeOrderListWindow : Window
    {
        private readonly ObservableCollection<NoticeOrderWrapper> _observedNoticeOrders = new ObservableCollection<NoticeOrderWrapper>();
        private readonly ByPage _page = new ByPage();
        private readonly HeaderModel _headerModel = new HeaderModel();
        /// <summary>
        /// Makes a load request do nothing while another load is running; reset in the finally
        /// block.
        /// </summary>
        private volatile bool _loading;

        public NoticeOrderListWindow(Window owner)
        {
            InitializeComponent();
            this.Owner = owner;
            PageGrid.DataContext = _page;
            HeaderGrid.DataContext = _headerModel;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // Done in Loaded because ActualHeight is 0 before layout. Each row is taken as 2.5
            // font sizes tall. Example: a 600-unit list with font size 16 gives 600 / 40 = 15 rows
            // per page.
            _page.PageSize = (int)Math.Floor(NoticeOrderList.ActualHeight / (fontSize * 2.5));
            NoticeOrderList.ItemsSource = _observedNoticeOrders;
            this.RetrieveOrders();
        }

        /// <summary>
        /// 查询当前页 (PageIndex 从 0 开始，接口从 1 开始)，总条数取自返回的 Total
        /// </summary>
        private async void RetrieveOrders()
        {
            if (this._loading) return;
            this._loading = true;
            try
            {
                // Cleared before the request, so the previous page is gone even if the request
                // fails.
                _observedNoticeOrders.Clear();
                // Values are read on the UI thread before Task.Run, so the worker thread does not
                // touch the bound models.
                var startTime = _headerModel.StartTime;
                var endTime = _headerModel.EndTime;
                // Example: PageIndex 0 is requested as page 1.
                var pageIndex = _page.PageIndex + 1;
                var pageSize = _page.PageSize;
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => NoticeOrderService.RetrieveNoticeOrdersOnline(startTime, endTime, pageIndex, pageSize));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    _page.Count = result.Total;
                    // A null Data is treated as an empty page.
                    foreach (var noticeOrder in result.Data ?? new List<NoticeOrder>())
                    {
                        NoticeOrderService.RefactorProductList(noticeOrder.ProductList);
                        // A non-blank AliasName takes precedence over NickName.
                        var nickName = string.IsNullOrWhiteSpace(noticeOrder.AliasName) ? noticeOrder.NickName : noticeOrder.AliasName;
                        // VipInfo shows the nickname when VipCode is blank or "0000", and
                        // otherwise the member name and phone. Description has "| |" replaced by a
                        // space. A State matching none of the three values shows an empty status.
                        _observedNoticeOrders.Add(new NoticeOrderWrapper
                        {
                            NoticeOrder = noticeOrder,
                            OrderCode = noticeOrder.OrderCode,
                            CreatedTimeAsString = noticeOrder.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss"),
                            VipInfo = string.IsNullOrWhiteSpace(noticeOrder.VipCode) || noticeOrder.VipCode == "0000" ? "昵称:" + nickName : noticeOrder.VipName + " 手机:" + noticeOrder.VipMobilePhone,
                            Address = noticeOrder.Address,
                            Description = noticeOrder.Description?.Replace("| |", " "),
                            StateAsString = noticeOrder.State == (byte)NoticeOrderSateEnum.WAIT_COMFORM ? "待确认" : noticeOrder.State == (byte)OrderStatusEnum.YES ? "已确认" : noticeOrder.State == (byte)OrderStatusEnum.REJECT ? "已拒绝" : "",
                        });
                    }
                }
                else
                    ByHttpClient.HandleErrorMessage(result, this);
            }
            finally
            {
                // Also runs after an exception, so the loading window and the flag are always
                // reset.
                LoadingWindow.Current.Hide();
                this._loading = false;
            }
        }

        /// <summary>
        /// 补打
        /// </summary>
        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            var noticeOrderWrapper = ((Button)sender).Tag as NoticeOrderWrapper;
            if (noticeOrderWrapper == null || !PrintUtils.CanPrint(this)) return;
            // Prints the original NoticeOrder kept in the wrapper, not the display strings.
            PrintUtils.PrintOrder(noticeOrderWrapper.NoticeOrder, false);
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            this._page.PageIndex = this._page.PageIndex - 1;
            this.RetrieveOrders();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            this._page.PageIndex = this._page.PageIndex + 1;
            this.RetrieveOrders();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // 新的查询从第一页开始
            _page.PageIndex = 0;
            this.RetrieveOrders();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.DoClose();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.DoClose();
        }

        private void DoClose()
        {
            // The owner is activated before closing, so focus returns to it.
            this.Owner.Activate();
            this.Close();
        }
    }
}
