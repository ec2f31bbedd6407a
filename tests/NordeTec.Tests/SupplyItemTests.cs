using NordeTec.supply.model;
using NordeTec.tenant.model;
using Xunit;

namespace NordeTec.Tests
{
    /// <summary>
    /// A supply order's line: its unit and its count-or-weight text by supply mode (2 by piece, 1 by weight).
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

        [Fact]
        public void CountOrWeightShowsThePiecesWithTheirWeightOrTheWeightAlone()
        {
            Assert.Equal("3件/12.5公斤", new SupplyItem { SupplyMode = 2, PackageCount = 3, SupplyWeight = 12.50m }.SupplyCountOrWeight);
            Assert.Equal("3件", new SupplyItem { SupplyMode = 2, PackageCount = 3 }.SupplyCountOrWeight);
            Assert.Equal("12.5公斤", new SupplyItem { SupplyMode = 1, PackageCount = 3, SupplyWeight = 12.5m }.SupplyCountOrWeight);
            Assert.Equal("", new SupplyItem { PackageCount = 3 }.SupplyCountOrWeight);
        }
    }
}
