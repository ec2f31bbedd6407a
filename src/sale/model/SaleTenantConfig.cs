/*
 * Holds the tenant's sale switches; AllowNegative always returns true, while AllowFreePrice lets
 * the product window accept a zero price.
 */
namespace NordeTec.sale.model
{
    public class SaleTenantConfig
    {
        public bool AllowNegative { get { return true; }}

        public bool AllowFreePrice { get; set; }
        public bool NegativePrompt { get; set; }
        public bool AllowPreYh { get; set; }
    }
}
