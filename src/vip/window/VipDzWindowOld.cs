/*
 * Shows one customer's documents by appending state=1 and sortType=asc through Filter, so the
 * results are sorted ascending.
 */
using System.Windows;
using NordeTec.vip.model;

namespace NordeTec.vip.window
{
    /// <summary>
    /// 客户对账单：有效单据按时间先后排列
    /// </summary>
    public class VipDzWindowOld : VipOrderWindow
    {
        public VipDzWindowOld(Window owner, Vip vip) : base(owner, vip)
        {
            Title = "对账单 - " + vip.VipName;
        }

        protected override string Filter => "&state=1&sortType=asc";
    }
}
