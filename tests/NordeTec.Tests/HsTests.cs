/*
 * Tests for HsSummaryModel, whose BalanceMoney is the sale money minus the expenses (TotalZcMoney)
 * minus the fee (TotalDxMoney), and for the per-line figures of SupplyBalanceProduct. The fee is
 * typed either once per batch or per product. Switching mode writes the system parameter hs_type,
 * so every test starts from a fresh database.
 */
using NordeTec.hs.model;
using NordeTec.product.model;
using NordeTec.supply.model;
using NordeTec.system.model;
using Xunit;

namespace NordeTec.Tests
{
    public class HsTests
    {
        public HsTests()
        {
            TestDatabase.Fresh();
        }

        [Fact]
        public void PerBatchTheTypedFeeAndTheExpensesComeOffTheSaleMoney()
        {
            var model = new HsSummaryModel();
            Assert.Equal(HsTypeEnum.FreeType, model.HsTypeCode);
            Assert.False(model.ShowProductForFillDx);
            model.TotalSaleMoney = 1000;
            model.TotalZcMoney = 150;
            // The test expects the letter to be dropped from the typed text, giving 200. The
            // balance is then 1000 − 150 − 200 = 650.
            model.TotalDxMoneyAsString = "2a00";
            Assert.Equal("200", model.TotalDxMoneyAsString);
            Assert.Equal(650, model.BalanceMoney);
            // 120000 is above the ceiling, so the text is clamped to 99999.99.
            model.TotalDxMoneyAsString = "120000";
            Assert.Equal("99999.99", model.TotalDxMoneyAsString);
            // Empty text counts as no fee: 1000 − 150 = 850.
            model.TotalDxMoneyAsString = "";
            Assert.Equal(850, model.BalanceMoney);
        }

        [Fact]
        public void PerUnitEachProductPaysItsFeeOnWhatItSoldInItsSupplyUnit()
        {
            var model = new HsSummaryModel { TotalSaleMoney = 4750.25m, TotalZcMoney = 200 };
            var apples = new HsProduct(new Product { Id = "p1", SupplyMode = 1, SaleCount = 20, SaleWeight = 398.5m });
            var oranges = new HsProduct(new Product { Id = "p2", SupplyMode = 2, SaleCount = 48, SaleWeight = 3 });
            model.ObservedHsProducts.Add(apples);
            model.ObservedHsProducts.Add(oranges);
            model.HsTypeCode = HsTypeEnum.ProductUnitType;
            Assert.True(model.ShowProductForFillDx);
            Assert.Equal("2", SystemParam.Get("hs_type"));
            apples.DxFee = "0.2";
            oranges.DxFee = "2";
            // Supply mode 1 charges on weight: 398.5 × 0.2 = 79.70. Mode 2 charges on count: 48 ×
            // 2 = 96.
            Assert.Equal(79.70m, apples.TotalDxFee);
            Assert.Equal(96m, oranges.TotalDxFee);
            // the window adds the products' fees up on each change
            model.TotalDxMoney = apples.TotalDxFee + oranges.TotalDxFee;
            // 4750.25 − 200 − (79.70 + 96) = 4374.55.
            Assert.Equal(4374.55m, model.BalanceMoney);

            // back to per batch: the fees typed per product are gone with the total
            model.HsTypeCode = HsTypeEnum.FreeType;
            Assert.Equal("", apples.DxFee);
            // Leaving the per-product mode clears each product's fee and the total fee: 4750.25 −
            // 200 = 4550.25.
            Assert.Equal(4550.25m, model.BalanceMoney);
        }

        [Fact]
        public void TheCommissionFollowsTheSupplyUnitAndTheGapIsSoldMinusSupplied()
        {
            var weighed = new SupplyBalanceProduct { SupplyMode = 1, SupplyWeight = 400, SaleWeight = 398.5m, SaleCount = 20, UnitDxFee = 0.25m };
            var package = new SupplyBalanceProduct { SupplyMode = 2, SupplyCount = 10, SaleCount = 12, SaleWeight = 30, UnitDxFee = 1.5m };
            // 398.5 × 0.25 = 99.625, rounded to 99.63. The package is 12 × 1.5 = 18. A negative
            // unit fee gives no commission (null). The gap is sold minus supplied: 398.5 − 400 =
            // −1.5 and 12 − 10 = +2, with an explicit plus sign.
            Assert.Equal(99.63m, weighed.DxMoney);
            Assert.Equal(18m, package.DxMoney);
            Assert.Null(new SupplyBalanceProduct { SupplyMode = 2, SaleCount = 12, UnitDxFee = -1 }.DxMoney);
            Assert.Equal("-1.5", weighed.Gap);
            Assert.Equal("+2", package.Gap);
        }
    }
}
