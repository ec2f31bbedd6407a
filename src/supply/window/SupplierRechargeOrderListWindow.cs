/*
 * Narrows the supplier document list to four document types, opened from that list with its
 * supplier and dates and with the list buttons hidden. It only overrides the type filter and adds
 * a way to drop a voided document and refresh.
 */
using System.Linq;
using NordeTec.common.byenum;
using NordeTec.supply.model;

namespace NordeTec.supply.window
{
    /// <summary>
    /// 货主的结算单：货主单据中只列结算、选单结算、预付和平账单据
    /// </summary>
    public class SupplierRechargeOrderListWindow : SupplierOrderWindow
    {
        public SupplierRechargeOrderListWindow(SupplierOrderWindow owner) : base(owner)
        {
            // Sets the window title and the header text to the same string.
            Title = TitleTextBlock.Text = "货主结算单";
        }

        protected override string DocumentTypes
        {
            get
            {
                // Joined with commas and no spaces, so codes A and B become "A,B" in the query.
                return string.Join(",", DocumentTypeEnum.GSJS_CODE, DocumentTypeEnum.GSXDJS_CODE,
                    DocumentTypeEnum.GSYF_CODE, DocumentTypeEnum.GSTK_CODE);
            }
        }

        /// <summary>
        /// 作废后去掉该单据 (按 Id)，再重新查询当前页
        /// </summary>
        public void RemoveCurrentAndReload(SupplyBalance supplyBalance)
        {
            // Matches by Id because the argument may be a different instance from the row. A
            // missing row is skipped, but the reload still happens.
            var current = _observedSupplyBalances.FirstOrDefault(o => o.Id == supplyBalance.Id);
            if (current != null) _observedSupplyBalances.Remove(current);
            // If the page is now empty, RetrieveOrders steps back one page.
            Reload();
        }
    }
}
