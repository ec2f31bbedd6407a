/*
 * Exercises ModifiableSaleProduct, the editable form of a sold line, through its string setters,
 * reading back clamped strings and recomputed totals. Each line starts from ByCount: 2 at 12.50
 * for 25, with 5 written off. The second constructor argument lets the price go above the sold
 * price; the last two decide whether the old write-off is kept.
 */
using NordeTec.sale.model;
using Xunit;

namespace NordeTec.Tests
{
    /// <summary>
    /// 销售单据的修改行和货主抹零行
    /// </summary>
    public class SaleOrderTests
    {
        private static SaleProduct ByCount()
        {
            return new SaleProduct
            {
                Id = "sp1", ProductId = "p2", ProductName = "砂糖橘", SupplyMode = 2, SaleMode = 2, SupplyBatchState = 1,
                ProductCount = 2, ProductPrice = 12.5m, SaleMoney = 25, PreYhMoney = 5, RealMoney = 20
            };
        }

        [Fact]
        public void AnEditedLineIsCappedAtTheSoldPriceUnlessFreePriceIsAllowedAndAtTheLargestCountAndWeight()
        {
            // Without free price, "15" falls back to the sold 12.50; count is clamped to 99999 and
            // weight to 99999.9.
            var line = new ModifiableSaleProduct(ByCount(), false, false, false);
            line.ProductPriceAsString = "15";
            Assert.Equal("12.50", line.ProductPriceAsString);
            Assert.Equal(12.5m, line.ProductPrice);
            line.ProductCountAsString = "123456";
            Assert.Equal(99999, line.ProductCount);
            line.ProductWeightAsString = "100000";
            Assert.Equal("99999.9", line.ProductWeightAsString);

            var free = new ModifiableSaleProduct(ByCount(), true, false, false);
            free.ProductPriceAsString = "20000";
            // With free price the cap is 9999.99 instead of the sold price.
            Assert.Equal("9999.99", free.ProductPriceAsString);
        }

        [Fact]
        public void AnEditedLineTotalFollowsCountOrWeightTimesPriceRoundedToTheFen()
        {
            // 3.33 × 1.5 = 4.995, which rounds to 5.00 at the fen.
            var byCount = new ModifiableSaleProduct(ByCount(), true, false, false);
            byCount.ProductPriceAsString = "3.33";
            byCount.ProductCountAsString = "1.5";
            Assert.Equal(5.00m, byCount.TotalMoney);

            var weighed = ByCount();
            weighed.SaleMode = 1;
            weighed.ProductWeight = 10;
            var byWeight = new ModifiableSaleProduct(weighed, true, false, false);
            Assert.True(byWeight.ShowWeightInput);
            byWeight.ProductCountAsString = "7";
            // For a weighed line a count edit leaves the total at the line's 25; weight 2.333 ×
            // 12.50 = 29.1625 gives 29.16.
            Assert.Equal(25, byWeight.TotalMoney);
            byWeight.ProductWeightAsString = "2.333";
            Assert.Equal(29.16m, byWeight.TotalMoney);
        }

        [Fact]
        public void TheKeptWriteOffIsCappedAtTheLineTotalAndClearedByAnyEdit()
        {
            // The kept write-off starts at the line's PreYhMoney of 5; a typed 30 is capped at the
            // 25 total, and the count edit to 3 clears it while the total becomes 3 × 12.50 =
            // 37.50.
            var line = new ModifiableSaleProduct(ByCount(), true, true, true);
            Assert.Equal(5, line.YhMoney);
            line.YhMoneyAsString = "30";
            Assert.Equal(25, line.YhMoney);
            Assert.Equal("25.00", line.YhMoneyAsString);
            line.ProductCountAsString = "3";
            Assert.Equal(0, line.YhMoney);
            Assert.Equal("", line.YhMoneyAsString);
            Assert.Equal(37.5m, line.TotalMoney);

            // 不允许核算前抹零时，未核算的行不带原来的抹零
            Assert.Equal(0, new ModifiableSaleProduct(ByCount(), true, false, false).YhMoney);
        }
    }
}
