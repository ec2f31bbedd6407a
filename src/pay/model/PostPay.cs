namespace NordeTec.pay.model
{
    /// <summary>
    /// 提交单据时的一笔支付
    /// </summary>
    public class PostPay
    {
        /// <summary>
        /// 支付方式编码 (PayModeEnum)
        /// </summary>
        public string PayMode { get; set; }
        public decimal? Money { get; set; }
    }
}
