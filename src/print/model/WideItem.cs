/*
 * One settlement line of a wide supplier statement, with every column already held as printable
 * text.
 */
namespace NordeTec.print.model
{
    /// <summary>
    /// 宽幅对账单的一行结算 (一种支付方式)
    /// </summary>
    public class WideItem
    {
        public string CreatedTime { get; set; }
        public string DocumentType { get; set; }
        public string ProductName { get; set; }
        public string JsMoney { get; set; }
        /// <summary>
        /// 本行之后的累计
        /// </summary>
        public string Lj { get; set; }
    }
}
