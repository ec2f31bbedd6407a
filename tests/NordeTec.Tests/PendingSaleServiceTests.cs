/*
 * Checks that pending-sale housekeeping keeps the state 1 sale and deletes the state 0 and state 2
 * sales together with their product lines. A fresh database per test means the two tables hold
 * only what AddSale writes, so each table can be read back whole with plain queries.
 */
using NordeTec.common;
using NordeTec.pending.model;
using NordeTec.pending.service;
using Xunit;

namespace NordeTec.Tests
{
    public class PendingSaleServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from an empty database.
        /// </summary>
        public PendingSaleServiceTests()
        {
            TestDatabase.Fresh();
        }

        /// <summary>
        /// Header and line get the same state, and the line's Id is the sale Id plus "-1", so the
        /// one surviving line can be matched to the surviving sale.
        /// </summary>
        private static void AddSale(string id, byte state)
        {
            SqliteHelper.Instance.Insert(new PendingSale { Id = id, DocumentType = "GD", SaleCode = "S-" + id, VipId = "v1", SupplierId = "s1", State = state });
            SqliteHelper.Instance.Insert(new PendingSaleProduct
            {
                Id = id + "-1", Px = 1, SaleId = id, ProductId = "p1", ProductTemplateId = "t1", SupplierId = "s1",
                SupplyBatchId = "b1", SupplyBatchCode = "001-0001", SupplyBatchState = 1, State = state
            });
        }

        [Fact]
        public void HousekeepingKeepsOnlyTheOutstandingHeldSalesAndTheirProducts()
        {
            AddSale("open", 1);
            AddSale("voided", 0);
            AddSale("settled", 2);

            PendingSaleService.DeleteUnnecessaryPendingSale();

            var sales = SqliteHelper.Instance.Query<PendingSale>("select * from t_pending_sale");
            Assert.Equal("open", Assert.Single(sales).Id);
            var products = SqliteHelper.Instance.Query<PendingSaleProduct>("select * from t_pending_sale_product");
            Assert.Equal("open-1", Assert.Single(products).Id);
        }
    }
}
