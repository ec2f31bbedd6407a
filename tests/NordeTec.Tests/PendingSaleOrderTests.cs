/*
 * Tests for editing held-sale lines and for paging through held sales. From the cases, the second
 * argument of ModifiablePendingSaleProduct allows a price above the held one, and the third keeps
 * the stored write-off (PreYhMoney). The string setters parse, clamp and reformat the typed text,
 * and editing a quantity recomputes TotalMoney. The constructor gives a fresh database for the
 * paging test.
 */
using System;
using System.Linq;
using NordeTec.common;
using NordeTec.employee.model;
using NordeTec.pending.model;
using NordeTec.pending.service;
using Xunit;

namespace NordeTec.Tests
{
    /// <summary>
    /// The held-sales window: its editable lines (ModifiablePendingSaleProduct) and the queries it pages through.
    /// </summary>
    public class PendingSaleOrderTests
    {
        public PendingSaleOrderTests()
        {
            TestDatabase.Fresh();
        }

        /// <summary>
        /// A weighed line: 2 at 6.5 is 13, with a write-off of 1. Its count of 3 plays no part in
        /// the total.
        /// </summary>
        private static PendingSaleProduct Weighed()
        {
            return new PendingSaleProduct { Id = "l1", SaleMode = 1, SupplyMode = 1, SupplyBatchState = 1, ProductCount = 3, ProductWeight = 2, ProductPrice = 6.5m, SaleMoney = 13, PreYhMoney = 1 };
        }

        private static PendingSaleProduct Package()
        {
            return new PendingSaleProduct { Id = "l2", SaleMode = 2, SupplyMode = 2, SupplyBatchState = 1, ProductCount = 2, ProductPrice = 45, SaleMoney = 90, PreYhMoney = 0 };
        }

        [Fact]
        public void AnEditedLineTotalsWeightTimesPriceForWeighedLinesAndCountTimesPriceOtherwise()
        {
            var weighed = new ModifiablePendingSaleProduct(Weighed(), true, true);
            // Untouched, it starts from the stored line, so the window's submit sees no change.
            Assert.Equal(weighed.PendingSaleProduct.PriceAfterDiscount, weighed.ProductPrice);
            Assert.Equal(13m, weighed.TotalMoney);
            weighed.ProductWeightAsString = "2.5";
            // 2.5 × 6.5 = 16.25. A later count change leaves the total alone because weight drives
            // it.
            Assert.Equal(16.25m, weighed.TotalMoney);
            weighed.ProductCountAsString = "5";
            Assert.Equal(16.25m, weighed.TotalMoney);

            var package = new ModifiablePendingSaleProduct(Package(), true, true);
            package.ProductCountAsString = "3";
            // 3 × 45 = 135, then 3 × 40.5 = 121.5.
            Assert.Equal(135m, package.TotalMoney);
            package.ProductPriceAsString = "40.5";
            Assert.Equal(121.5m, package.TotalMoney);
        }

        [Fact]
        public void ThePriceIsCappedAtTheHeldPriceUnlessFreePriceIsAllowedAndCountAndWeightHaveTheirCeilings()
        {
            var fixedPrice = new ModifiablePendingSaleProduct(Weighed(), false, true);
            // With free pricing off, 8 is capped at the held 6.50 and shown with two decimals.
            fixedPrice.ProductPriceAsString = "8";
            Assert.Equal(6.5m, fixedPrice.ProductPrice);
            Assert.Equal("6.50", fixedPrice.ProductPriceAsString);
            fixedPrice.ProductWeightAsString = "123456";
            // Weight is clamped to 99999.9 with one decimal, and count to 99999.
            Assert.Equal(99999.9m, fixedPrice.ProductWeight);
            Assert.Equal("99999.9", fixedPrice.ProductWeightAsString);
            fixedPrice.ProductCountAsString = "100000";
            Assert.Equal(99999m, fixedPrice.ProductCount);

            var freePrice = new ModifiablePendingSaleProduct(Weighed(), true, true);
            freePrice.ProductPriceAsString = "12000";
            // Even with free pricing allowed, the price has the ceiling 9999.99.
            Assert.Equal(9999.99m, freePrice.ProductPrice);
        }

        [Fact]
        public void TheWriteOffIsKeptOnlyWhenAllowedCappedAtTheTotalAndClearedByAnEdit()
        {
            // With the third argument false, the write-off starts at 0 although the stored line
            // has 1.
            Assert.Equal(0m, new ModifiablePendingSaleProduct(Weighed(), true, false).YhMoney);

            var line = new ModifiablePendingSaleProduct(Weighed(), true, true);
            Assert.Equal(1m, line.YhMoney);
            Assert.Equal("1.00", line.YhMoneyAsString);
            line.YhMoneyAsString = "20";
            // 20 is capped at the line total of 13.
            Assert.Equal(13m, line.YhMoney);
            Assert.Equal("13.00", line.YhMoneyAsString);

            // Editing the weight resets the write-off to 0 and its text to empty.
            line.ProductWeightAsString = "3";
            Assert.Equal(0m, line.YhMoney);
            Assert.Equal("", line.YhMoneyAsString);
        }

        [Fact]
        public void TheWindowPagesThroughOutstandingHeldSalesNewestFirst()
        {
            SqliteHelper.Instance.Insert(new Employee { Id = "e1", EmployeeCode = "0001", EmployeeName = "小王", Password = "x", EnableFlag = 1 });
            var start = new DateTime(2025, 1, 2, 8, 0, 0);
            // Three outstanding sales (state 1) and one voided sale (state 0), created a minute
            // apart, all by employee e1.
            foreach (var (id, minutes, state) in new[] { ("a", 0, (byte)1), ("b", 1, (byte)1), ("c", 2, (byte)1), ("voided", 3, (byte)0) })
            {
                SqliteHelper.Instance.Insert(new PendingSale
                {
                    Id = id, DocumentType = "GD", SaleCode = "GD-" + id, VipId = "v1", SupplierId = "s1", State = state,
                    CreatedTime = start.AddMinutes(minutes), CreatedUser = "e1"
                });
            }

            // The voided sale is not counted.
            Assert.Equal(3, PendingSaleService.SelectOutstandingPendingSalesCount());
            // As PendingSaleOrderWindow asks: offset PageIndex * PageSize, PageSize rows.
            var firstPage = PendingSaleService.SelectPendingSales(0 * 2, 2);
            // Newest first: c (8:02), then b. The employee name is looked up through CreatedUser.
            Assert.Equal(new[] { "c", "b" }, firstPage.Select(s => s.Id));
            Assert.Equal("小王", firstPage[0].EmployeeName);
            var secondPage = PendingSaleService.SelectPendingSales(1 * 2, 2);
            // Offset 2 leaves only the oldest sale, a.
            Assert.Equal("a", Assert.Single(secondPage).Id);
        }
    }
}
