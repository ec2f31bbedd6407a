/*
 * Tests for the notice-order service against a fresh database. They cover counting the waiting
 * orders and loading the oldest with its member and lines, deleting the orders that are no longer
 * waiting, and numbering and grouping lines for screen and print. AddOrder writes an order plus
 * two detail lines from different suppliers, so joins and deletes have lines to follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.noticeorder.model;
using NordeTec.noticeorder.service;
using NordeTec.vip.model;
using Xunit;

namespace NordeTec.Tests
{
    public class NoticeOrderServiceTests
    {
        /// <summary>
        /// Kept as a byte to match the State property it is compared with.
        /// </summary>
        private const byte Waiting = (byte)NoticeOrderSateEnum.WAIT_COMFORM;

        public NoticeOrderServiceTests()
        {
            TestDatabase.Fresh();
        }

        /// <summary>
        /// Each order gets the lines id-1 and id-2 under two suppliers, and its OrderCode is
        /// derived from its id. A member link is added only when vipId is given.
        /// </summary>
        private static void AddOrder(string id, byte state, DateTime createdTime, string vipId = null)
        {
            SqliteHelper.Instance.Insert(new NoticeOrder { Id = id, OrderCode = "N-" + id, VipId = vipId, State = state, CreatedTime = createdTime });
            SqliteHelper.Instance.Insert(new List<NoticeOrderDetail>
            {
                Detail(id + "-1", id, "张记果业", "001-0001"),
                Detail(id + "-2", id, "李氏蔬菜", "002-0001"),
            });
        }

        private static NoticeOrderDetail Detail(string id, string orderId, string supplierName, string batchCode)
        {
            return new NoticeOrderDetail
            {
                Id = id, Px = 1, OrderId = orderId, ProductCount = 2, ProductPrice = 45, ProductSaleMode = 2,
                ProductName = "砂糖橘", SupplierName = supplierName, SupplyBatchCode = batchCode
            };
        }

        [Fact]
        public void ThePopupCountsTheWaitingOrdersAndLoadsTheOldestWithItsMemberAndLines()
        {
            SqliteHelper.Instance.Insert(new Vip { Id = "v1", Px = 1, VipCode = "0001", VipName = "王小二", MobilePhone = "13900000001" });
            AddOrder("newer", Waiting, new DateTime(2025, 1, 2, 9, 0, 0));
            // "newer" is inserted first but "older" was created an hour earlier. The expected id,
            // "older", shows that the first order is chosen by created time, not by insertion
            // order. Only "older" links to member v1. The confirmed order is left out of the count
            // of 2.
            AddOrder("older", Waiting, new DateTime(2025, 1, 2, 8, 0, 0), "v1");
            AddOrder("confirmed", (byte)OrderStatusEnum.YES, new DateTime(2025, 1, 1, 8, 0, 0));

            Assert.Equal(2, NoticeOrderService.SelectCountByState(Waiting));
            var id = NoticeOrderService.SelectFirstOrderIdByState(Waiting);
            Assert.Equal("older", id);
            var order = NoticeOrderService.SelectNoticeOrderWithDetailsById(id);
            Assert.Equal("13900000001", order.VipMobilePhone);
            Assert.Equal("王小二", order.VipName);
            // Lines are numbered from 1, each followed by the "、" mark.
            Assert.Equal(new[] { "1、", "2、" }, order.ProductList.Select(d => d.Index));
        }

        [Fact]
        public void HousekeepingKeepsOnlyTheWaitingOrdersAndTheirLines()
        {
            AddOrder("waiting", Waiting, new DateTime(2025, 1, 2));
            AddOrder("confirmed", (byte)OrderStatusEnum.YES, new DateTime(2025, 1, 2));
            AddOrder("rejected", (byte)OrderStatusEnum.REJECT, new DateTime(2025, 1, 2));

            // DeleteDeal is expected to remove the confirmed and rejected orders together with
            // their lines, keeping the waiting order and both of its lines.
            NoticeOrderService.DeleteDeal();

            Assert.Equal("waiting", Assert.Single(SqliteHelper.Instance.Query<NoticeOrder>("select * from t_notice_order")).Id);
            var lines = SqliteHelper.Instance.Query<NoticeOrderDetail>("select * from t_notice_order_detail");
            // The ids are sorted before comparing, because the query returns rows in no guaranteed
            // order.
            Assert.Equal(new[] { "waiting-1", "waiting-2" }, lines.Select(d => d.Id).OrderBy(i => i));
        }

        [Fact]
        public void TheLinesAreNumberedAndGroupedBySupplierOnScreenAndBySupplierAndBatchInPrint()
        {
            var lines = new List<NoticeOrderDetail>
            {
                Detail("1", "o", "张记果业", "001-0001"),
                Detail("2", "o", "张记果业", "001-0001"),
                Detail("3", "o", "张记果业", "001-0002"),
                Detail("4", "o", "李氏蔬菜", "002-0001"),
            };

            NoticeOrderService.RefactorProductList(lines);

            Assert.Equal(new[] { "1、", "2、", "3、", "4、" }, lines.Select(d => d.Index));
            Assert.Equal(new[] { true, false, false, true }, lines.Select(d => d.ShowSupplierName));
            Assert.Equal(new[] { true, false, true, true }, lines.Select(d => d.PrintShowSupplierName));
        }
    }
}
