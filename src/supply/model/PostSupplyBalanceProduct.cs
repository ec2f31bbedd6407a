/*
 * Carries one product's per-unit consignment fee inside a posted supplier settlement.
 */
namespace NordeTec.supply.model
{
    /// <summary>
    /// 代销核算的商品：单位代销费
    /// </summary>
    public class PostSupplyBalanceProduct
    {
        public string ProductId { get; set; }
        public decimal? UnitDxFee { get; set; }
    }
}
