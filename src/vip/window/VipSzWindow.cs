/*
 * Shows one customer's documents by appending the SZ pay-mode code and state=1 through Filter; the
 * base window handles the query, paging and balance.
 */
using System.Windows;
using NordeTec.common.byenum;
using NordeTec.vip.model;

namespace NordeTec.vip.window
{
    /// <summary>
    /// 客户的赊账单据：有赊账支付的有效单据 (赊账销售、历史欠款)
    /// </summary>
    public class VipSzWindow : VipOrderWindow
    {
        public VipSzWindow(Window owner, Vip vip) : base(owner, vip)
        {
            Title = "赊账单据 - " + vip.VipName;
        }

        protected override string Filter => "&payMode=" + PayModeEnum.SZ.Code + "&state=1";
    }
}
