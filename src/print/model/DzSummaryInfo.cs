/*
 * Totals one supplier's statement rows for the summary block of a printed statement.
 */
using System.Collections.Generic;
using NordeTec.common.byenum;
using NordeTec.supply.model;

namespace NordeTec.print.model
{
    /// <summary>
    /// 货主对账单合计
    /// </summary>
    public class DzSummaryInfo
    {
        /// <summary>
        /// 单数
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 应结货款
        /// </summary>
        public decimal QkMoney { get; set; }
        /// <summary>
        /// 核算货款
        /// </summary>
        public decimal HsMoney { get; set; }
        /// <summary>
        /// 货款金额
        /// </summary>
        public decimal SaleMoney { get; set; }
        /// <summary>
        /// 费用支出
        /// </summary>
        public decimal SzMoney { get; set; }
        /// <summary>
        /// 代销费
        /// </summary>
        public decimal DxMoney { get; set; }
        /// <summary>
        /// 累计 (应结变动列的合计)
        /// </summary>
        public decimal LjMoney { get; set; }

        /// <summary>
        /// 对账单的合计：单数为单据数，金额为其中批次单 (DXHS) 的合计，应结货款为各批次的应结减已结
        /// </summary>
        public static DzSummaryInfo Of(List<SupplyBalance> supplyBalanceList)
        {
            // Count includes every row, but each money total takes only DXHS rows. So three rows
            // of which one is DXHS give Count 3 and the money of that single row; an empty list
            // gives all zeros.
            var dzSummaryInfo = new DzSummaryInfo { Count = supplyBalanceList.Count };
            foreach (var supplyBalance in supplyBalanceList)
            {
                if (supplyBalance.DocumentType != DocumentTypeEnum.DXHS.Code) continue;
                dzSummaryInfo.SaleMoney += supplyBalance.SaleMoney.GetValueOrDefault();
                dzSummaryInfo.SzMoney += supplyBalance.SzMoney.GetValueOrDefault();
                dzSummaryInfo.DxMoney += supplyBalance.DxMoney.GetValueOrDefault();
                dzSummaryInfo.HsMoney += supplyBalance.HsMoney.GetValueOrDefault();
                // Adds what is still owed on each batch: rows owing 100 with 30 paid and owing 50
                // with 50 paid give QkMoney 70. Missing values count as zero.
                dzSummaryInfo.QkMoney += supplyBalance.QkMoney.GetValueOrDefault() - supplyBalance.QkPaidMoney.GetValueOrDefault();
            }
            return dzSummaryInfo;
        }
    }
}
