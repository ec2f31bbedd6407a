/*
 * Shows only a customer's valid recharge and refund orders in the shared member-order window,
 * narrowing the list through the query text it supplies.
 */
using System.Windows;
using NordeTec.common.byenum;
using NordeTec.vip.model;
using NordeTec.vip.window;

namespace NordeTec.account.window
{
    /// <summary>
    /// 客户的充值单和退款单 (有效的)：作废后由退款单界面调用 RemoveAndReload
    /// </summary>
    public class VipRechargeOrderListWindow : VipOrderWindow
    {
        public VipRechargeOrderListWindow(Window owner, Vip vip) : base(owner, vip)
        {
            Title = "充值退款 - " + vip.VipName;
        }

        /// <summary>
        /// Asks for both document type codes, comma-separated, and state 1.
        /// </summary>
        protected override string Filter => "&documentType=" + DocumentTypeEnum.HYCZ_CODE + "," + DocumentTypeEnum.HYTK_CODE + "&state=1";
    }
}
