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
    }
}
