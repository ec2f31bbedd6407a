namespace NordeTec.pay.model
{
    /// <summary>
    /// 单据的一笔支付
    /// </summary>
    public class Pay
    {
        /// <summary>
        /// 支付方式编码 (PayModeEnum)
        /// </summary>
        public string PayMode { get; set; }
        public decimal? Money { get; set; }
    }
}
