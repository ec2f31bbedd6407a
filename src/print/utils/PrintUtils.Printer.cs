/*
 * Each public Print method hands its document to the matching Make builder in the other half of
 * this class. The builder returns XAML text and an estimated height, and both go to the private
 * Print. Print parses the text, sizes a single page and sends it through a PrintDialog that is
 * never shown. CanPrint is a separate check that callers can run first; it tells the user when no
 * default printer is set.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using NordeTec.app;
using NordeTec.confirm.window;
using NordeTec.inventory.model;
using NordeTec.noticeorder.model;
using NordeTec.pending.model;
using NordeTec.sale.model;
using NordeTec.supply.model;
using NordeTec.sz.model;

namespace NordeTec.print.utils
{
    /// <summary>
    /// 打印到默认打印机 (不弹出打印对话框)
    /// </summary>
    public static partial class PrintUtils
    {
        /// <summary>
        /// 是否有默认打印机，没有时提示
        /// </summary>
        public static bool CanPrint(Window owner)
        {
            // Any exception from querying the print server is logged and then treated like a
            // missing default printer.
            try
            {
                if (LocalPrintServer.GetDefaultPrintQueue() != null) return true;
            }
            catch (Exception e)
            {
                App.log.Error(e.Message);
            }
            // The message is modal to owner, and false is returned once it closes.
            new MessageWindow("未设置默认打印机，请先在系统中设置默认打印机！", false, false, owner, MessageType.Info).ShowDialog();
            return false;
        }

        /// <summary>
        /// 打印销售单、退货单
        /// </summary>
        public static void PrintSale(Sale sale, decimal accountBalance)
        {
            double height;
            // The height comes back through the out parameter. It is 0 for wide layouts, which
            // makes Print use the printer's page height.
            Print(MakeSale(sale, accountBalance, out height), height);
        }

        /// <summary>
        /// 打印客户的结算单、充值单、退款单、历史欠款单
        /// </summary>
        public static void PrintVipJs(Sale sale, decimal balance, bool isDirectly)
        {
            double height;
            Print(MakeVipJs(sale, balance, isDirectly, out height), height);
        }

        /// <summary>
        /// 打印挂单
        /// </summary>
        public static void PrintPendingSale(PendingSale pendingSale, bool isDirectly)
        {
            double height;
            Print(MakePendingSale(pendingSale, isDirectly, out height), height);
        }

        /// <summary>
        /// 打印货主的结算单、预付单、平账单
        /// </summary>
        public static void PrintSupplierJs(SupplyBalance supplyBalance, decimal balance, bool isDirectly = true)
        {
            double height;
            Print(MakeSupplierJs(supplyBalance, balance, isDirectly, out height), height);
        }

        /// <summary>
        /// 打印批次核算单，balance 为核算后的货款余额
        /// </summary>
        public static void PrintSupplyBalance(SupplyBalance supplyBalance, decimal balance, bool isDirectly)
        {
            double height;
            Print(MakeSupplyBalance(supplyBalance, balance, isDirectly, out height), height);
        }

        /// <summary>
        /// 打印下架单
        /// </summary>
        public static void PrintSupplyXj(SupplyBalance supplyBalance)
        {
            double height;
            Print(MakeSupplyXj(supplyBalance, out height), height);
        }

        /// <summary>
        /// 打印支出单
        /// </summary>
        public static void PrintSz(SupplierSz supplierSz)
        {
            double height;
            Print(MakeSz(supplierSz, out height), height);
        }

        /// <summary>
        /// 打印通知单
        /// </summary>
        public static void PrintOrder(NoticeOrder noticeOrder, bool isDirectly)
        {
            double height;
            Print(MakeOrder(noticeOrder, isDirectly, out height), height);
        }

        /// <summary>
        /// 打印盘点单
        /// </summary>
        public static void PrintInventory(Inventory inventory, bool isDirectly)
        {
            double height;
            Print(MakeInventory(inventory, isDirectly, out height), height);
        }

        /// <summary>
        /// 打印货主对账单：template 为 PrintUtilsSupplierDz 的 MakeDz/MakeCkzd/MakeSqzd/MakeJshs，
        /// 宽幅 (IsWide) 时为对应的 ...Wide，docHeight 为其估算的高度
        /// </summary>
        public static void PrintSupplierDz(string template, double docHeight)
        {
            double height;
            // For wide statements docHeight comes back unchanged; for receipts it is replaced by a
            // line-based estimate.
            Print(MakeSupplierDz(template, docHeight, out height), height);
        }

        /// <summary>
        /// 解析模板为 FlowDocument，页宽为模板的栏宽，页高为估算的高度 (没有时为打印机的页高)，在默认打印机上打印
        /// </summary>
        private static void Print(string xaml, double height)
        {
            try
            {
                // A parse error, such as unescaped text in the markup, is caught below and logged,
                // and nothing is printed.
                FlowDocument document = (FlowDocument)XamlReader.Parse(xaml);
                PrintDialog printDialog = new PrintDialog();
                // Page width equals the column width, so the document lays out as one column that
                // fills the page.
                document.PageWidth = document.ColumnWidth;
                // A zero or negative height falls back to the printable height of the dialog's
                // default printer.
                document.PageHeight = height > 0 ? height : printDialog.PrintableAreaHeight;
                // Calling PrintDocument on a dialog that was never shown prints to the default
                // queue; the string is the job name.
                printDialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, "打印单据");
            }
            catch (Exception e)
            {
                // Failures are only logged, so callers get no sign that printing did not happen.
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
            }
        }
    }
}
