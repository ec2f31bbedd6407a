/*
 * Reuses the cashier dialog to collect payment again for an edited sale. It sends the edited sale
 * with PUT, hands the server's result back to the order page, and prints according to the owner
 * window's setting. When the server reports that the sale was voided or can no longer be changed,
 * the dialog closes and the page is told which case applies.
 */
using System;
using System.Windows;
using NordeTec.common;
using NordeTec.common.interface1;
using NordeTec.confirm.window;
using NordeTec.print.utils;
using NordeTec.result;
using NordeTec.sale.model;
using NordeTec.sale.page;
using NordeTec.vip.model;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 修改销售单后重新收银：界面和支付方式同收银窗口，按修改后的单据收款，提交后修改后的单据替换原单
    /// </summary>
    public class ModifySaleCashierWindow : SaleCashierWindow
    {
        private readonly SaleOrderPage _page;
        private readonly IOrderPageOutInterface<Sale> _outInterface;

        /// <param name="owner">销售单据窗口 (是否打印由它决定)</param>
        /// <param name="page">修改中的单据页面，结果交回给它</param>
        /// <param name="modifySale">修改后的单据 (整单重新收款)</param>
        /// <param name="vip">客户 (余额已退回原单的充值卡、赊账支付)，散客为 null</param>
        /// <param name="supplyMoney">已核算商品行的货主抹零 (已含在 modifySale 中)</param>
        /// <param name="modifyMoney">可修改商品行的金额与 supplyMoney 之和 (已含在 modifySale 中)</param>
        public ModifySaleCashierWindow(Window owner, SaleOrderPage page, Sale modifySale, Vip vip, decimal supplyMoney, decimal modifyMoney)
            : base(owner, modifySale, vip, false)
        {
            _page = page;
            // Null when the owner does not implement IOrderPageOutInterface, in which case Saved
            // never prints.
            _outInterface = owner as IOrderPageOutInterface<Sale>;
            TitleTextBlock.Text = "改单收银";
            DescriptionTextBox.Text = modifySale.Description;
            // 打印与否按销售单据窗口的设置
            PrintCheckBox.Visibility = Visibility.Collapsed;
        }

        protected override Result<Sale> Submit(PostSale postSale)
        {
            return ByHttpClient.Put<Sale>("/tenant/sales", postSale);
        }

        /// <summary>
        /// 单据已作废 (state 0) 或已不能修改 (state 9)：关闭收银，单据窗口移除或重新加载该单据
        /// </summary>
        protected override void SubmitFailed(Result<Sale> result)
        {
            // Only the sync.000001 code with a state entry in Others is handled here; any other
            // failure leaves the dialog open.
            if (result.Code != "sync.000001" || result.Others == null || !result.Others.ContainsKey("state")) return;
            // Convert.ToString accepts the state whether it arrives as a number or as text.
            var state = Convert.ToString(result.Others["state"]);
            if (state != "0" && state != "9") return;
            Close();
            // State 0 sets the second argument and state 9 the third; no sale is passed.
            _page.UpdateSale(null, state == "0", state == "9", false);
        }

        /// <summary>
        /// 修改成功：单据页面显示修改后的单据，打印，提示
        /// </summary>
        protected override void Saved(Sale sale, decimal accountBalance)
        {
            _page.UpdateSale(sale, false, false, false);
            // Prints only when the owner window asks for printing and PrintUtils allows it for
            // this window.
            if (_outInterface != null && _outInterface.IsPrint() && PrintUtils.CanPrint(this))
            {
                PrintUtils.PrintSale(sale, accountBalance);
            }

            new MessageWindow("修改成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
        }
    }
}
