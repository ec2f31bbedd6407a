/*
 * Covers the sale screen models: SaleProductWindowModel for one cart line, SaleWindowModel for the
 * cart and holding it, and SaleCashierModel for settling a held sale. Weighed sells by weight at
 * 6.5 and Package by piece at 45, both from batch b1; Config switches free price and keeps
 * write-offs allowed. The hold test goes through PendingSaleService against the fresh database, so
 * it checks the full round trip of a held cart. The cashier test then starts from a sale shaped
 * like that held one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeTec.pending.service;
using NordeTec.product.model;
using NordeTec.sale.model;
using NordeTec.vip.model;
using Xunit;

namespace NordeTec.Tests
{
    public class SaleTests
    {
        public SaleTests()
        {
            TestDatabase.Fresh();
        }

        private static Product Weighed()
        {
            return new Product
            {
                Id = "p1", ProductTemplateId = "t1", SupplierId = "s1", SupplyBatchId = "b1", SupplyBatchCode = "001-0001", SupplyBatchState = 1,
                ProductName = "红富士苹果", SupplyMode = 1, SaleMode = 1, WeightPrice = 6.5m, InventoryWeight = 400
            };
        }

        private static Product Package()
        {
            return new Product
            {
                Id = "p2", ProductTemplateId = "t2", SupplierId = "s1", SupplyBatchId = "b1", SupplyBatchCode = "001-0001", SupplyBatchState = 1,
                ProductName = "砂糖橘", SupplyMode = 2, SaleMode = 2, PackagePrice = 45, InventoryCount = 50
            };
        }

        private static SaleTenantConfig Config(bool allowFreePrice)
        {
            return new SaleTenantConfig { AllowFreePrice = allowFreePrice, AllowPreYh = true };
        }

        [Fact]
        public void TheLineTotalIsWeightTimesPriceForWeighedProductsAndCountTimesPriceForPackages()
        {
            // A weighed line totals weight × price: 2.5 × 6.5 = 16.25; the average 2.5 / 3 shows
            // as "0.8".
            var weighed = new SaleProductWindowModel(new CartProduct(Weighed(), false), Config(true));
            Assert.Equal("6.5", weighed.ProductPriceAsString);
            weighed.ProductCountAsString = "3";
            weighed.ProductWeightAsString = "2.5";
            Assert.Equal("16.25", weighed.TotalMoneyAsString);
            Assert.Equal("0.8", weighed.AverageWeight);

            // A package line ignores the weight: 2 × 45 = 90.00.
            var package = new SaleProductWindowModel(new CartProduct(Package(), false), Config(true));
            package.ProductCountAsString = "2";
            package.ProductWeightAsString = "30";
            Assert.Equal("90.00", package.TotalMoneyAsString);
        }

        [Fact]
        public void EachRoundingModeCutsTheLineTotalByItsRule()
        {
            var model = new SaleProductWindowModel(new CartProduct(Weighed(), false), Config(true));
            // 4.22 × 6.5 = 27.43 is the base for each mode below.
            model.ProductWeightAsString = "4.22";
            Assert.Equal("27.43", model.TotalMoneyAsString);

            // The modes cut 27.43 to 27.40, 27.00, 25.00 and 20.00, the difference becoming
            // YhMoney; BML clears the write-off and the mode.
            model.ResetMl("MF");
            Assert.Equal(("0.03", "27.40", "抹分"), (model.YhMoneyAsString, model.TotalMoneyAfterYhAsString, model.MlText));
            model.ResetMl("MJF");
            Assert.Equal(("0.43", "27.00"), (model.YhMoneyAsString, model.TotalMoneyAfterYhAsString));
            model.ResetMl("MWYJF");
            Assert.Equal(("2.43", "25.00"), (model.YhMoneyAsString, model.TotalMoneyAfterYhAsString));
            model.ResetMl("MYJF");
            Assert.Equal(("7.43", "20.00"), (model.YhMoneyAsString, model.TotalMoneyAfterYhAsString));
            model.ResetMl("BML");
            Assert.Equal(("", 0m, ""), (model.YhMoneyAsString, model.YhMoney, model.MlMode));
        }

        [Fact]
        public void ATypedWriteOffIsClearedFromTheAmountDueWhenThePriceChanges()
        {
            var model = new SaleProductWindowModel(new CartProduct(Weighed(), false), Config(true));
            // 4 × 6.5 = 26, less the typed 1, gives 25.00; changing the price to 7 drops the
            // write-off, so both totals read 4 × 7 = 28.00.
            model.ProductWeightAsString = "4";
            model.YhMoneyAsString = "1";
            Assert.Equal("25.00", model.TotalMoneyAfterYhAsString);

            model.ProductPriceAsString = "7";
            Assert.Equal((0m, "28.00", "28.00"), (model.YhMoney, model.TotalMoneyAsString, model.TotalMoneyAfterYhAsString));
        }

        [Fact]
        public void ThePriceIsCappedAtTheCataloguePriceUnlessFreePriceIsAllowedOrThereIsNone()
        {
            // Without free price, 8 falls back to the catalogue 6.5; with a zero catalogue price
            // the only cap is 9999.99.
            var capped = new SaleProductWindowModel(new CartProduct(Weighed(), false), Config(false));
            capped.ProductPriceAsString = "8";
            Assert.Equal(("6.5", 6.5m), (capped.ProductPriceAsString, capped.ProductPrice));

            var free = new SaleProductWindowModel(new CartProduct(Weighed(), false), Config(true));
            free.ProductPriceAsString = "8";
            Assert.Equal(8m, free.ProductPrice);

            var noPrice = Weighed();
            noPrice.WeightPrice = 0;
            var unpriced = new SaleProductWindowModel(new CartProduct(noPrice, false), Config(false));
            unpriced.ProductPriceAsString = "12000";
            Assert.Equal("9999.99", unpriced.ProductPriceAsString);
        }

        [Fact]
        public void AHeldCartIsWrittenAsAHeldSaleThatPendingSaleServiceReadsBack()
        {
            var model = new SaleWindowModel();
            // GetCartProduct hands back the line already in the cart for a product, as asserted
            // after both Puts, rather than a second line.
            var apple = model.GetCartProduct(Weighed());
            apple.InitValue(2, 40, 6.5m, 260, 0.5m, "");
            model.Put(apple);
            var orange = model.GetCartProduct(Package());
            orange.InitValue(3, 0, 45, 135, 0, "");
            model.Put(orange);
            Assert.Same(apple, model.GetCartProduct(apple.Product));

            // Holding empties the cart and writes one GD sale carrying the Vip and employee.
            model.Hold(new Vip { Id = "v1", VipCode = "0001", VipName = "王小二" }, "e1", new DateTime(2025, 1, 2, 8, 0, 0));

            Assert.Empty(model.CartProducts);
            Assert.Equal(1, PendingSaleService.SelectOutstandingPendingSalesCount());
            var sale = Assert.Single(PendingSaleService.SelectPendingSales());
            Assert.Equal(("GD", "v1", "王小二", "e1"), (sale.DocumentType, sale.VipId, sale.VipName, sale.CreatedUser));
            // Totals add up the lines: count 2 + 3 = 5, money 260 + 135 = 395, write-off 0.5.
            Assert.Equal((5m, 395m, 0.5m), (sale.ProductCount.Value, sale.SaleMoney.Value, sale.PreYhMoney.Value));
            var lines = PendingSaleService.SelectPendingSaleDetailsBySaleId(sale.Id);
            // Lines are read back in the order they were put.
            Assert.Equal(new[] { "p1", "p2" }, lines.Select(l => l.ProductId));
            Assert.Equal((40m, 6.5m, 260m, 0.5m, 1), (lines[0].ProductWeight.Value, lines[0].ProductPrice.Value, lines[0].SaleMoney.Value, lines[0].PreYhMoney.Value, lines[0].SaleMode.Value));
            Assert.Equal((3m, 135m), (lines[1].ProductCount.Value, lines[1].SaleMoney.Value));
        }

        [Fact]
        public void TheCashierPostsTheHeldSaleWithItsRoundingPayModeAndReceivedMoney()
        {
            // As PendingSaleOrderWindow hands a held sale over: lines without their amounts.
            var sale = new Sale
            {
                Id = "gd1", SaleMoney = 395, PreYhMoney = 0.5m, ProductList = new List<SaleProduct>
                {
                    new SaleProduct { ProductId = "p1", SaleMode = 1, ProductWeight = 40, ProductPrice = 6.5m, PreYhMoney = 0.5m },
                    new SaleProduct { ProductId = "p2", SaleMode = 2, ProductCount = 3, ProductPrice = 45, PreYhMoney = 0 }
                }
            };
            // Amounts are rebuilt from the lines: 40 × 6.5 = 260 and 3 × 45 = 135, 395 less 0.5 is
            // 394.5; MYJF cuts 4.50 to 390, MJF cuts 0.5 to 394.
            var model = new SaleCashierModel(sale, new Vip { Id = "v1" });
            model.MlMode = "MYJF";
            Assert.Equal(("4.50", "390.00"), (model.MlMoneyAsString, model.RealMoneyAsString));
            model.MlMode = "MJF";
            model.PayMode = "SZ";

            var post = model.MakePostSale();
            Assert.Equal(("gd1", "XS", "v1"), (post.Id, post.DocumentType, post.VipId));
            Assert.Equal((395m, 0.5m, 394m, 394m), (post.SaleMoney.Value, post.MlMoney.Value, post.RealMoney.Value, post.OrderPayMoney.Value));
            // The line write-off leaves 259.5 of 260; a weighed line gets WeightPrice and no
            // PackagePrice.
            Assert.Equal((260m, 259.5m, 6.5m, (decimal?)null), (post.ProductList[0].SaleMoney.Value, post.ProductList[0].RealMoney.Value, post.ProductList[0].WeightPrice.Value, post.ProductList[0].PackagePrice));
            Assert.Equal((135m, 45m), (post.ProductList[1].SaleMoney.Value, post.ProductList[1].PackagePrice.Value));
            var pay = Assert.Single(post.PayList);
            Assert.Equal(("SZ", 394m), (pay.PayMode, pay.Money.Value));

            // Cash of 400 against 394 gives 6.00 change, and OrderPayMoney becomes the 400
            // received.
            model.PayMode = "XJ";
            model.ReceivedMoneyAsString = "400";
            Assert.Equal(("6.00", 400m), (model.ChangeMoneyAsString, model.MakePostSale().OrderPayMoney.Value));
        }
    }
}
