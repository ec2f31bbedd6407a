/*
 * Lists a member's still-valid historical debt documents by narrowing the inherited order window
 * with a fixed query filter, and names the member in the title.
 */
using System.Windows;
using NordeTec.common.byenum;
using NordeTec.vip.model;
using NordeTec.vip.window;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 客户的历史欠款单 (有效的)：作废后由欠款单界面调用 RemoveAndReload
    /// </summary>
    public class VipHistorySzListWindow : VipOrderWindow
    {
        public VipHistorySzListWindow(Window owner, Vip vip) : base(owner, vip)
        {
            Title = "历史欠款 - " + vip.VipName;
        }

        /// <summary>
        /// A query-string fragment starting with "&amp;": only documents of type HYQK_CODE with
        /// state 1 are requested.
        /// </summary>
        protected override string Filter => "&documentType=" + DocumentTypeEnum.HYQK_CODE + "&state=1";
    }
}
