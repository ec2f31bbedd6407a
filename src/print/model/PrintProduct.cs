/*
 * Carries one product row from PrintUtils.AddProduct to the templates; a zero count or weight
 * arrives as an empty string.
 */
namespace NordeTec.print.model
{
    /// <summary>
    /// 打印的商品行：各列都是已格式化 (并已转义) 的文本
    /// </summary>
    public class PrintProduct
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string ProductCount { get; set; }
        public string ProductWeight { get; set; }
        public string UnitPrice { get; set; }
        public string TotalMoney { get; set; }
    }
}
