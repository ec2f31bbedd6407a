/*
 * Builds each printable document from hand-made models through PrintUtils and
 * PrintUtilsSupplierDz, then reads the result back with XDocument. The constructor resets the
 * database, puts the shop into TenantInfoCache and sets the print flags that show the address and
 * landline; single tests change further flags through PrintConfig. NarrowAndWide runs one builder
 * under both layouts and hands back the plain text, so assertions match formatted strings such as
 * "100.50". Supplier statements are built in two steps, a template from PrintUtilsSupplierDz and
 * then MakeSupplierDz filling it. Values holding & or angle brackets show that escaping holds
 * through parsing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NordeTec.common.cache;
using NordeTec.inventory.model;
using NordeTec.noticeorder.model;
using NordeTec.pay.model;
using NordeTec.pending.model;
using NordeTec.print.model;
using NordeTec.print.utils;
using NordeTec.sale.model;
using NordeTec.supply.model;
using NordeTec.sz.model;
using NordeTec.tenant.model;
using Xunit;

namespace NordeTec.Tests
{
    /// <summary>
    /// Each document the program prints, on the receipt printer and on wide paper: the filled
    /// template must parse as XML, keep no placeholder, and hold the document's own figures.
    /// </summary>
    public class PrintTests
    {
        /// <summary>
        /// A fixed time lets printed stamps be asserted exactly, for example "2024-05-06 07:08:09",
        /// or 08:08:09 for RejectedTime one hour later.
        /// </summary>
        private static readonly DateTime Recorded = new DateTime(2024, 5, 6, 7, 8, 9);

        public PrintTests()
        {
            TestDatabase.Fresh();
            // The & in the address must be escaped when placed into the markup, or XDocument.Parse
            // throws; Root.Value then yields the plain "一号&二号市场" again.
            TenantInfoCache.TenantInfo = new TenantInfo { TenantName = "鲜果行", Address = "一号&二号市场", TelPhone = "010-1234", MobilePhone = "13800000000" };
            // Address and landline are switched on here; the refund test turns the landline off
            // and the mobile on to check each flag on its own.
            PrintConfig.Set("print_tenant_address", "1");
            PrintConfig.Set("print_tenant_telephone", "1");
        }

        /// <summary>
        /// The text of the document built on the receipt printer and on wide paper.
        /// </summary>
        private static string[] NarrowAndWide(Func<string> make)
        {
            // An empty print_wide_size gives the receipt layout and "17" gives the wide one; the
            // flag stays at "17" after this call returns.
            PrintConfig.Set("print_wide_size", "");
            string narrow = make();
            PrintConfig.Set("print_wide_size", "17");
            string wide = make();
            var texts = new List<string>();
            foreach (string xaml in new[] { narrow, wide })
            {
                // "#{" marks a placeholder still unfilled, and checking the raw string first gives
                // a clearer failure than a later parse error.
                Assert.DoesNotContain("#{", xaml);
                // Root.Value joins every text node with entities decoded, so the checks see the
                // printed wording and not the markup.
                texts.Add(XDocument.Parse(xaml).Root.Value);
            }
            return texts.ToArray();
        }

        private static void ContainsAll(string text, params string[] parts)
        {
            foreach (string part in parts) Assert.Contains(part, text);
        }

        [Fact]
        public void SaleReceiptHoldsTheShopItsLinesTotalsAndPays()
        {
            var sale = new Sale
            {
                DocumentType = "XS", SaleCode = "XS-001", VipCode = "0001", VipName = "王五", EmployeeName = "张三", RecordedTime = Recorded, SaleMoney = 130.5m,
                ProductList = new List<SaleProduct>
                {
                    new SaleProduct { ProductName = "苹果&梨", ProductCount = 2, ProductPrice = 15, SaleMoney = 30 },
                    new SaleProduct { ProductName = "西瓜", ProductWeight = 50.25m, ProductPrice = 2, SaleMoney = 100.5m, SaleMode = 1 }
                },
                PayList = new List<Pay> { new Pay { PayMode = "XJ", Money = 100 }, new Pay { PayMode = "SZ", Money = 30.5m } }
            };
            // The -30.5 passed in is printed as the balance, "余额:-30.50", while each pay is
            // printed by its mode label with two decimals.
            string[] texts = NarrowAndWide(() => PrintUtils.MakeSale(sale, -30.5m, out _));
            foreach (string text in texts)
            {
                // The weighed line's 100.5 appears as "100.50", and the total 130.5 appears as
                // "金额:130.50".
                ContainsAll(text, "鲜果行(销售单)", "XS-001", "苹果&梨", "西瓜", "100.50", "金额:130.50", "现金:100.00", "赊账:30.50", "余额:-30.50", "010-1234", "一号&二号市场");
            }
        }

        [Fact]
        public void MemberRefundSlipHoldsTheAmountInFiguresAndWords()
        {
            var sale = new Sale
            {
                DocumentType = "HYTK", SaleCode = "HT-001", VipName = "王五", VipMobilePhone = "13900000000", RecordedTime = Recorded, ReceivedMoney = -50,
                PayList = new List<Pay> { new Pay { PayMode = "WZF", Money = -50 } }
            };
            PrintConfig.Set("print_tenant_telephone", "");
            PrintConfig.Set("print_tenant_mobile_phone", "1");
            // The negative received money and pay of -50 print as a positive 50.00, also in words,
            // and the WZF pay is printed with its label.
            foreach (string text in NarrowAndWide(() => PrintUtils.MakeVipJs(sale, 20, false, out _)))
            {
                ContainsAll(text, "鲜果行(退款单)", "客户:王五", "13900000000", "50.00", "伍拾元整", "微支付", "手机:13800000000");
                // With the landline flag cleared, the landline number must be absent from both
                // layouts while the mobile is shown.
                Assert.DoesNotContain("010-1234", text);
            }
        }

        [Fact]
        public void HeldSaleHoldsItsLinesAndTotal()
        {
            var pendingSale = new PendingSale
            {
                DocumentType = "GD", SaleCode = "GD-001", VipName = "王五", CreatedTime = Recorded, SaleMoney = 45, PreYhMoney = 5,
                ProductList = new List<PendingSaleProduct> { new PendingSaleProduct { ProductName = "香蕉", SupplierName = "李四", ProductCount = 3, ProductPrice = 15, SaleMoney = 45 } }
            };
            // The line's supplier name, the price 15.00, the 5 off beside the 45.00 total and the
            // full CreatedTime must all print.
            string[] texts = NarrowAndWide(() => PrintUtils.MakePendingSale(pendingSale, true, out _));
            foreach (string text in texts)
            {
                ContainsAll(text, "鲜果行(挂单)", "GD-001", "香蕉", "15.00", "金额:45.00", "优惠:5.00", "李四", "2024-05-06 07:08:09");
            }
        }

        [Fact]
        public void SupplierSettlementHoldsPaidAndWrittenOffMoneyAndTheBalance()
        {
            var supplyBalance = new SupplyBalance
            {
                DocumentType = "GSJS", BalanceCode = "FK-001", SupplierName = "李四", RecordedTime = Recorded, PayModes = "XJ,YH", PayMoney = 98, PayDiscountMoney = 2
            };
            // PayModes is a comma-separated list, and the 2 of PayDiscountMoney is printed under
            // 抹零金额 next to the 98 paid.
            string[] texts = NarrowAndWide(() => PrintUtils.MakeSupplierJs(supplyBalance, 500, false, out _));
            foreach (string text in texts)
            {
                ContainsAll(text, "鲜果行(结算单)", "货主:李四", "FK-001", "98.00", "抹零金额", "2.00", "现金");
            }
            // These two checks each look at a single layout: the 500 balance at texts[0], the
            // receipt, and the 98 in words at texts[1], the wide paper.
            Assert.Contains("货款:500.00", texts[0]);
            Assert.Contains("玖拾捌元整", texts[1]);
        }

        /// <summary>
        /// Shared by the batch and delisting slips: 8 pieces sold for 240, so the asserted
        /// "30.00/件" is 240 / 8, with 200 as the prime money.
        /// </summary>
        private static SupplyBalanceProduct Apples()
        {
            return new SupplyBalanceProduct
            {
                ProductName = "富士&苹果", SupplyMode = 2, SupplyCount = 10, SaleCount = 8, SaleMoney = 240, PrimeMoney = 200, UnitDxFee = 1,
                SaleOrderCount = 2, PackageSaleOrderCount = 2, PackageSaleCount = 8, PackageSaleMoney = 240, PackagePrimeMoney = 200
            };
        }

        [Fact]
        public void BatchSettlementHoldsProductsExpensesFeesAndTheSettledMoney()
        {
            var supplyBalance = new SupplyBalance
            {
                DocumentType = "DXHS", BalanceCode = "HS-001", SupplierName = "李四", SupplyBatchCode = "001-002", CarNo = "京A 1234", RecordedTime = Recorded,
                SaleMoney = 240, SzMoney = 20, DxMoney = 8, HsMoney = 212, HsType = 2,
                ProductList = new List<SupplyBalanceProduct> { Apples() },
                SzList = new List<SupplyBalanceSz> { new SupplyBalanceSz { SzTypeName = "装卸费", PayMoney = 20 } }
            };
            // The settled 212 is 240 sold less 20 expenses less the 8 fee; the fee is also listed
            // per product, and the 1200 passed in prints as 货款余额.
            foreach (string text in NarrowAndWide(() => PrintUtils.MakeSupplyBalance(supplyBalance, 1200, true, out _)))
            {
                ContainsAll(text, "鲜果行(批次单)", "李四", "001-002", "富士&苹果", "30.00/件", "费用支出:20.00", "装卸费:20.00", "代销费:8.00", "苹果:8.00", "212.00", "货款余额:1200.00");
            }
        }

        [Fact]
        public void DelistingSlipHoldsWhatEachProductSold()
        {
            var supplyBalance = new SupplyBalance
            {
                DocumentType = "DXXJ", BalanceCode = "XJ-001", SupplierName = "李四", SupplyBatchCode = "001-002", RecordedTime = Recorded,
                ProductList = new List<SupplyBalanceProduct> { Apples() }
            };
            // The slip shows, per product, the count sold as "8件", the 240 sale and 200 prime
            // money, and the 30.00 average per piece.
            foreach (string text in NarrowAndWide(() => PrintUtils.MakeSupplyXj(supplyBalance, out _)))
            {
                ContainsAll(text, "鲜果行(下架单)", "XJ-001", "苹果", "8件", "240.00", "200.00", "30.00/件");
            }
        }

        [Fact]
        public void ExpenseSlipHoldsItsKindAmountAndBackfillDate()
        {
            var supplierSz = new SupplierSz
            {
                DocumentType = "ZC", SzCode = "ZC-001", SzTypeName = "运费", SupplierName = "李四", PayModes = "WZF", PayMoney = -80,
                IsBd = true, CreatedTime = new DateTime(2024, 5, 1), RecordedTime = Recorded, Description = "回程&装车"
            };
            // The -80 pay prints as 80.00 and in words; with IsBd set, the CreatedTime month and
            // day go before the description as "(补:05-01)".
            foreach (string text in NarrowAndWide(() => PrintUtils.MakeSz(supplierSz, out _)))
            {
                ContainsAll(text, "鲜果行(支出单)", "ZC-001", "运费", "80.00", "捌拾元整", "微支付", "(补:05-01)回程&装车");
            }
        }

        [Fact]
        public void NoticeOrderHoldsTheBuyerAndEachSuppliersLines()
        {
            var noticeOrder = new NoticeOrder
            {
                OrderCode = "DD-001", VipCode = "0000", NickName = "小王", CreatedTime = Recorded, Address = "二号路",
                ProductList = new List<NoticeOrderDetail>
                {
                    new NoticeOrderDetail { Index = "1、", ProductName = "苹果", SupplierName = "李四", SupplyBatchCode = "001", ProductPrice = 15, ProductCount = 2, PrintShowSupplierName = true },
                    new NoticeOrderDetail { Index = "2、", ProductName = "香蕉", SupplierName = "赵六", SupplyBatchCode = "002", ProductPrice = 5, ProductCount = 1, PrintShowSupplierName = true }
                }
            };
            // With two lines from two suppliers the header reads "货主:2"; the NickName prints after
            // 微信 and the Address is shown too.
            foreach (string text in NarrowAndWide(() => PrintUtils.MakeOrder(noticeOrder, true, out _)))
            {
                ContainsAll(text, "鲜果行(订单)", "微信:小王", "货主:2", "DD-001", "苹果", "赵六", "15.00", "二号路");
            }
        }

        [Fact]
        public void StockCountHoldsEachLineAndTheGainAndLoss()
        {
            var inventory = new Inventory
            {
                InventoryCode = "PD-001", SupplierName = "李四&子", SupplierMobilePhone = "13700000000", EmployeeName = "张三", CreatedTime = Recorded, InventoryMoney = -5,
                ProductList = new List<InventoryItem>
                {
                    new InventoryItem { ProductName = "苹果<大>", SupplyBatchCode = "001", SupplyMode = 2, InventoryBefore = 10, InventoryAfter = 12, ChangedCount = 2, InventoryMoney = 30 },
                    new InventoryItem { ProductName = "西瓜", SupplyBatchCode = "001", SupplyMode = 1, InventoryBefore = 50, InventoryAfter = 45, ChangedCount = -5, InventoryMoney = -35 }
                }
            };
            // The count line (SupplyMode 2) prints 12件 and the weight line (SupplyMode 1) 45公斤;
            // gain and loss are totalled apart, the loss shown positive (5公斤, 35.00), and the net
            // is the document's -5.
            foreach (string text in NarrowAndWide(() => PrintUtils.MakeInventory(inventory, true, out _)))
            {
                ContainsAll(text, "鲜果行(盘点单)", "PD-001", "货主:李四&子", "13700000000", "职员:张三", "打印:2024-05-06 07:08:09", "苹果<大>", "12件", "西瓜", "45公斤", "-35.00",
                    "盘盈:2件 金额:30.00", "盘亏:5公斤 金额:35.00", "盈亏金额:-5.00");
            }
        }

        [Fact]
        public void SupplierStatementHoldsItsDocumentsAndTheBalance()
        {
            var supplier = new Supplier { SupplierName = "李&四", AccountBalance = 300, TimeAccountBalance = 300 };
            var documents = new List<SupplyBalance>
            {
                new SupplyBalance { DocumentType = "DXHS", SupplyBatchCode = "001-002", CarNo = "京A<1>", CreatedTime = Recorded, SaleMoney = 500, HsMoney = 500, BalanceAfter = 500 },
                new SupplyBalance { DocumentType = "GSJS", CreatedTime = Recorded.AddDays(1), PayModes = "XJ", PayMoney = 200, BalanceBefore = 500 }
            };
            var summary = new DzSummaryInfo { Count = 2, SaleMoney = 500, HsMoney = 500 };

            // The receipt template takes 0 as height, while the wide builder reports a document
            // height through docHeight that is passed on to MakeSupplierDz.
            PrintConfig.Set("print_wide_size", "");
            string narrow = PrintUtils.MakeSupplierDz(PrintUtilsSupplierDz.MakeDz(documents, supplier, summary), 0, out _);
            PrintConfig.Set("print_wide_size", "17");
            string wideTemplate = PrintUtilsSupplierDz.MakeDzWide(documents, supplier, summary, out double docHeight);
            string wide = PrintUtils.MakeSupplierDz(wideTemplate, docHeight, out _);

            // Checked in the raw markup because column width and font size are attributes, which
            // Root.Value never shows.
            Assert.Contains("ColumnWidth='509' FontSize='11'", wide);
            foreach (string xaml in new[] { narrow, wide })
            {
                Assert.DoesNotContain("#{", xaml);
                // The closing "货款:300.00" comes from the supplier's balance, and "京A<1>" checks
                // that the car number is escaped.
                ContainsAll(XDocument.Parse(xaml).Root.Value, "鲜果行(对账)", "李&四", "001-002", "京A<1>", "500.00", "现金", "200.00", "货款:300.00");
            }
        }

        [Fact]
        public void WideStatementsListAVoidedBatch()
        {
            var supplier = new Supplier { SupplierName = "李四" };
            var documents = new List<SupplyBalance> { new SupplyBalance { DocumentType = "DXHSFJ", SupplyBatchCode = "001-003", CarNo = "京B", CreatedTime = Recorded, SaleMoney = 300, HsMoney = 300 } };
            // Of derives the totals from the documents themselves; the bill test below traces its
            // figures.
            DzSummaryInfo summary = DzSummaryInfo.Of(documents);
            PrintConfig.Set("print_wide_size", "17");
            // Each of the four wide builders is run; MakeSqzdWide and MakeJshsWide take the
            // summary before the supplier or balance, unlike the other two.
            foreach (string xaml in new[] { PrintUtilsSupplierDz.MakeDzWide(documents, supplier, summary, out _), PrintUtilsSupplierDz.MakeCkzdWide(documents, supplier, summary, out _),
                         PrintUtilsSupplierDz.MakeSqzdWide(documents, summary, supplier, out _), PrintUtilsSupplierDz.MakeJshsWide(documents, summary, new SupplyBalance { BalanceCode = "JS-001" }, out _) })
            {
                // A DXHSFJ document must be listed as "批次作废单" with its batch code and amount in
                // every wide statement.
                ContainsAll(XDocument.Parse(PrintUtils.MakeSupplierDz(xaml, 0, out _)).Root.Value, "批次作废单", "001-003", "300.00");
            }
        }

        [Fact]
        public void SupplierBillTotalsWhatItsBatchesStillOwe()
        {
            var supplier = new Supplier { SupplierName = "李四" };
            var documents = new List<SupplyBalance>
            {
                new SupplyBalance { DocumentType = "DXHS", SupplyBatchCode = "001-001", CarNo = "京A", CreatedTime = Recorded, SaleMoney = 500, SzMoney = 20, DxMoney = 30, HsMoney = 450, QkMoney = 450, QkPaidMoney = 450 },
                new SupplyBalance { DocumentType = "GSJS", CreatedTime = Recorded.AddDays(1), PayModes = "XJ", PayMoney = 600 },
                new SupplyBalance { DocumentType = "DXHS", SupplyBatchCode = "001-002", CarNo = "京A", CreatedTime = Recorded.AddDays(2), SaleMoney = 400, HsMoney = 400, QkMoney = 400, QkPaidMoney = 150 }
            };

            // Traced: SaleMoney 900 is 500 + 400 from the two DXHS batches, HsMoney 850 is 450 +
            // 400, QkMoney 250 matches (450 − 450) + (400 − 150), and Count 3 includes the payment
            // document.
            DzSummaryInfo summary = DzSummaryInfo.Of(documents);

            Assert.Equal(3, summary.Count);
            Assert.Equal(900, summary.SaleMoney);
            Assert.Equal(850, summary.HsMoney);
            Assert.Equal(250, summary.QkMoney);
            PrintConfig.Set("print_wide_size", "");
            string xaml = PrintUtils.MakeSupplierDz(PrintUtilsSupplierDz.MakeSqzd(documents, supplier, summary), 0, out _);
            ContainsAll(XDocument.Parse(xaml).Root.Value, "鲜果行(货主账单)", "单数:3", "应结货款:250.00");
            // The amount still owed is set in the markup at font size 25.
            Assert.Contains("<Run FontSize='25'>250.00</Run>", xaml);
        }

        [Fact]
        public void VoidedDocumentCarriesTheVoidRemark()
        {
            var sale = new Sale
            {
                DocumentType = "XSFJ", SaleCode = "FX-001", Description = "原备注", RecordedTime = Recorded,
                RejectedEmployeeName = "张三", RejectedTime = Recorded.AddHours(1), RejectedDescription = "录错了",
                ProductList = new List<SaleProduct> { new SaleProduct { ProductName = "苹果", ProductCount = 1, ProductPrice = 10, SaleMoney = 10 } }
            };
            // The void line joins RejectedEmployeeName, RejectedTime (Recorded plus one hour,
            // 08:08:09) and RejectedDescription.
            foreach (string text in NarrowAndWide(() => PrintUtils.MakeSale(sale, 0, out _)))
            {
                ContainsAll(text, "鲜果行(销售作废单)", "作废:张三 2024-05-06 08:08:09 录错了");
            }
        }
    }
}
