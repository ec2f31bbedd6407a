/*
 * Adds print actions to the supplier order window: three period statements and a
 * settlement-to-batch detail. Each action loads the selected supplier's documents in ascending
 * time order, limited to the printable document types, builds a summary, then prints a wide or a
 * narrow layout according to the print setting. Supplier, date range, current balance and list
 * selection come from the inherited window state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.customize;
using NordeTec.print.model;
using NordeTec.print.utils;
using NordeTec.supply.model;

namespace NordeTec.supply.window
{
    /// <summary>
    /// 货主对账单：货主单据的列表，另可打印时间段内的对账、全部账单、货主账单，和所选结算单的结算-批次单明细
    /// (设置了宽幅纸张时打印宽幅)
    /// </summary>
    public class SupplierDzWindowOld : SupplierOrderWindow
    {
        public SupplierDzWindowOld(SupplierOrderWindow owner) : base(owner)
        {
            // The window title and the header text get the same string.
            Title = TitleTextBlock.Text = "货主对账单";
            AddButton("对账", Dz_Click);
            AddButton("全部账单", Ckzd_Click);
            AddButton("货主账单", Sqzd_Click);
            AddButton("结算-批次单明细", Jshs_Click);
        }

        /// <summary>
        /// Buttons are appended to the inherited panel in call order, so the order of the calls
        /// above is the order shown.
        /// </summary>
        private void AddButton(string content, RoutedEventHandler click)
        {
            var button = new ByButton { Content = content, Margin = new Thickness(4, 0, 4, 0) };
            button.Click += click;
            ButtonPanel.Children.Add(button);
        }

        /// <summary>
        /// Unlike the narrow makers, a wide maker also reports the document height through
        /// docHeight.
        /// </summary>
        private delegate string MakeWideStatement(List<SupplyBalance> list, Supplier supplier, DzSummaryInfo dzSummaryInfo, out double docHeight);

        private void Dz_Click(object sender, RoutedEventArgs e)
        {
            PrintPeriod(PrintUtilsSupplierDz.MakeDz, PrintUtilsSupplierDz.MakeDzWide);
        }

        private void Ckzd_Click(object sender, RoutedEventArgs e)
        {
            PrintPeriod(PrintUtilsSupplierDz.MakeCkzd, PrintUtilsSupplierDz.MakeCkzdWide);
        }

        private void Sqzd_Click(object sender, RoutedEventArgs e)
        {
            // The lambda reorders the arguments, because MakeSqzdWide takes the summary before the
            // supplier.
            PrintPeriod(PrintUtilsSupplierDz.MakeSqzd,
                (List<SupplyBalance> list, Supplier supplier, DzSummaryInfo dzSummaryInfo, out double docHeight) =>
                    PrintUtilsSupplierDz.MakeSqzdWide(list, dzSummaryInfo, supplier, out docHeight));
        }

        /// <summary>
        /// 打印时间段内的对账单 (设置了宽幅纸张时打印宽幅)
        /// </summary>
        private async void PrintPeriod(Func<List<SupplyBalance>, Supplier, DzSummaryInfo, string> make, MakeWideStatement makeWide)
        {
            // PeriodQuery reads the date range at click time.
            var list = await RetrieveForPrint(PeriodQuery());
            if (list == null) return;
            var supplier = DzSupplier(list);
            var dzSummaryInfo = DzSummaryInfo.Of(list);
            // Stays 0 for narrow printing, since only the wide maker sets it.
            double docHeight = 0;
            PrintUtils.PrintSupplierDz(PrintUtils.IsWide()
                ? makeWide(list, supplier, dzSummaryInfo, out docHeight)
                : make(list, supplier, dzSummaryInfo), docHeight);
        }

        /// <summary>
        /// 所选结算单结算的批次单
        /// </summary>
        private async void Jshs_Click(object sender, RoutedEventArgs e)
        {
            var js = SupplyBalanceListView.SelectedItem as SupplyBalance;
            // Only a selected document of type GSJS_CODE or GSXDJS_CODE qualifies; no selection or
            // any other type shows a message.
            if (js == null || (js.DocumentType != DocumentTypeEnum.GSJS_CODE && js.DocumentType != DocumentTypeEnum.GSXDJS_CODE))
            {
                new MessageWindow("请先选择一张结算单！", false, false, this).ShowDialog(false, true, 0);
                return;
            }
            // The query uses the settlement id instead of a date range.
            var list = await RetrieveForPrint("&jsId=" + js.Id);
            if (list == null) return;
            var dzSummaryInfo = DzSummaryInfo.Of(list);
            double docHeight = 0;
            PrintUtils.PrintSupplierDz(PrintUtils.IsWide()
                ? PrintUtilsSupplierDz.MakeJshsWide(list, dzSummaryInfo, js, out docHeight)
                : PrintUtilsSupplierDz.MakeJshs(list, dzSummaryInfo, js), docHeight);
        }

        private string PeriodQuery()
        {
            // The start is the beginning of the start day and the end is the end of the end day,
            // so both whole days are included.
            return "&st=" + DateTimeUtils.GetDateStartTimestamp(_headerModel.StartTime) +
                   "&et=" + DateTimeUtils.GetDateEndTimestamp(_headerModel.EndTime);
        }

        /// <summary>
        /// 对账单的货主：总货款为当前货款余额，时间段内的货款为最后一张单据后的余额
        /// </summary>
        private Supplier DzSupplier(List<SupplyBalance> list)
        {
            // RetrieveForPrint returns null for an empty list, so the last element exists; with
            // the ascending sort it is the latest document, and its BalanceAfter becomes the
            // period balance.
            return new Supplier
            {
                Id = SelectedSupplier.Id,
                SupplierName = SelectedSupplier.SupplierName,
                AccountBalance = _accountBalance,
                TimeAccountBalance = list[list.Count - 1].BalanceAfter
            };
        }

        /// <summary>
        /// 对账单打印的单据类型：批次单和结算、选单结算、预付、平账 (上架单、下架单不打印)
        /// </summary>
        private static readonly string DzDocumentTypes = string.Join(",", DocumentTypeEnum.DXHS_CODE, DocumentTypeEnum.GSJS_CODE,
            DocumentTypeEnum.GSXDJS_CODE, DocumentTypeEnum.GSYF_CODE, DocumentTypeEnum.GSTK_CODE);

        /// <summary>
        /// 货主对账单打印的单据 (不分页，按时间先后)；没有打印机、请求失败或没有单据时为 null
        /// </summary>
        private async Task<List<SupplyBalance>> RetrieveForPrint(string query)
        {
            // With no supplier selected, or when CanPrint returns false, this returns null before
            // any request.
            if (SelectedSupplier == null || !PrintUtils.CanPrint(this)) return null;
            try
            {
                LoadingWindow.Current.Show(this);
                // sortType=asc makes the last document the latest, which DzSupplier relies on; the
                // query fragment starts with "&" and is joined as is.
                var url = "/tenant/supply-balances?sortType=asc&supplierId=" + SelectedSupplier.Id + query + "&documentTypes=" + DzDocumentTypes;
                var result = await Task.Run(() => ByHttpClient.Get<List<SupplyBalance>>(url));
                // Hidden before any message window appears; the finally hides it again if the
                // request throws.
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return null;
                }
                // An empty result is reported to the user and returns null, like a failed request.
                if (result.Data == null || result.Data.Count == 0)
                {
                    new MessageWindow("没有可打印的单据！", false, false, this).ShowDialog(false, true, 0);
                    return null;
                }
                return result.Data;
            }
            finally
            {
                LoadingWindow.Current.Hide();
            }
        }
    }
}
