using NordeTec.supply.model;
using NordeTec.tenant.model;
using Xunit;

namespace NordeTec.Tests
{
    /// <summary>
    /// A supply order's line: its unit (SupplyWindow's 上架单位 column) by supply mode (2 by piece, 1 by weight).
    /// </summary>
    public class SupplyItemTests
    {
        public SupplyItemTests()
        {
            TestDatabase.Fresh();
        }

        [Fact]
        public void UnitIsPiecesByPieceAndTheShopsWeightUnitByWeight()
        {
            TenantConfig.Set("PRODUCT_WEIGHT_UNIT", "1");
            Assert.Equal("件", new SupplyItem { SupplyMode = 2 }.Unit);
            Assert.Equal("斤", new SupplyItem { SupplyMode = 1 }.Unit);
            Assert.Null(new SupplyItem().Unit);
        }
    }
}
