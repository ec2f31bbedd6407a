/*
 * Reads notice orders from a paged HTTP endpoint and from two local SQLite tables, a header table
 * and a detail table, and deletes them from those tables. SelectNoticeOrderWithDetailsById loads a
 * header joined with member data and attaches its detail rows. RefactorProductList then numbers
 * the rows and flags where the supplier grouping changes, for the screen and for printing. The
 * count and first-id lookups by state let a caller walk the oldest order in that state. The
 * deletes remove one header with its details, or every header whose state is not 2 along with
 * details left without a header.
 */
using System;
using System.Collections.Generic;
using NordeTec.common;
using NordeTec.common.utils;
using NordeTec.noticeorder.model;
using NordeTec.result;
using System.Data.SQLite;

namespace NordeTec.noticeorder.service
{
    public static class NoticeOrderService
    {
        public static Result<List<NoticeOrder>> RetrieveNoticeOrdersOnline(DateTime startTime, DateTime endTime, long pageIndex, long pageSize)
        {
            // The start date is passed through GetDate with 1 and the end date with 2, then
            // converted back and turned into that day's start and end timestamps. The results come
            // newest first.
            string url = "/tenant/notice-orders/web?sortType=desc" +
                         "&st=" + DateTimeUtils.GetDateStartTimestamp(Convert.ToDateTime(DateTimeUtils.GetDate(startTime, 1))) +
                         "&et=" + DateTimeUtils.GetDateEndTimestamp(Convert.ToDateTime(DateTimeUtils.GetDate(endTime, 2))) +
                         "&pageIndex=" + pageIndex + "&pageSize=" + pageSize;
            // The count header is sent with the value 1, and the call's result is returned to the
            // caller unchanged.
            var result = ByHttpClient.Get<List<NoticeOrder>>(url, new Dictionary<string, string>
            {
                {"Bellanix-Query-Count", "1"}
            }, false);
            return result;
        }

        private static NoticeOrder SelectNoticeOrderById(string orderId)
        {
            // An empty id returns null without querying.
            if (string.IsNullOrEmpty(orderId))
            {
                return null;
            }
            // The LEFT JOIN keeps orders that have no matching member row, leaving their member
            // columns null. Only the first row is used if several match.
            var objects = SqliteHelper.Instance.Query<NoticeOrder>("SELECT n.*, v.vip_code, v.vip_name, v.mobile_phone " +
                                              "FROM t_notice_order n " +
                                              "LEFT JOIN t_vip v ON n.vip_id = v.id " +
                                              "WHERE n.id = @orderId", new[]
            {
                new SQLiteParameter("@orderId", orderId)
            });
            return (objects != null && objects.Count > 0) ? objects[0] : null;
        }

        public static NoticeOrder SelectNoticeOrderWithDetailsById(string orderId)
        {
            // A missing header yields null, so detail rows are never loaded for an order that is
            // not stored.
            var noticeOrder = NoticeOrderService.SelectNoticeOrderById(orderId);
            if (noticeOrder == null)
            {
                return null;
            }
            noticeOrder.ProductList = NoticeOrderService.SelectNoticeOrderDetailsByOrderId(orderId);
            NoticeOrderService.RefactorProductList(noticeOrder.ProductList);
            return noticeOrder;
        }

        /// <summary>
        /// Numbers each row as "1、", "2、" and so on. ShowSupplierName marks a change of supplier
        /// name from the previous row, and PrintShowSupplierName marks a change of supplier name or
        /// batch code. Example: for rows (A,b1), (A,b2), (B,b2), ShowSupplierName is set on rows 1
        /// and 3, and PrintShowSupplierName on all three. Flags are only ever set to true and never
        /// cleared. Grouping relies on rows of the same supplier being adjacent, because the list
        /// is not sorted here. A null list is ignored.
        /// </summary>
        public static void RefactorProductList(List<NoticeOrderDetail> productList)
        {
            if (productList != null)
            {
                string supplierName = "";
                string supplierSupplyName = "";
                string supplierBatchCode = "";
                int i = 1;
                foreach (var noticeOrderDetail in productList)
                {
                    noticeOrderDetail.Index = i + "、";
                    if (supplierName != noticeOrderDetail.SupplierName)
                    {
                        noticeOrderDetail.ShowSupplierName = true;
                        supplierName = noticeOrderDetail.SupplierName;
                    }
                    if (supplierSupplyName != noticeOrderDetail.SupplierName || supplierBatchCode != noticeOrderDetail.SupplyBatchCode)
                    {
                        noticeOrderDetail.PrintShowSupplierName = true;
                        supplierSupplyName = noticeOrderDetail.SupplierName;
                        supplierBatchCode = noticeOrderDetail.SupplyBatchCode;
                    }
                    i++;
                }
            }
        }

        private static List<NoticeOrderDetail> SelectNoticeOrderDetailsByOrderId(string orderId)
        {
            if (string.IsNullOrEmpty(orderId))
            {
                return null;
            }
            // There is no ORDER BY, so row order, and with it the supplier grouping above, is
            // whatever order SQLite returns.
            return SqliteHelper.Instance.Query<NoticeOrderDetail>("SELECT n.* " +
                                                          "FROM t_notice_order_detail n " +
                                                          "WHERE n.order_id = @orderId", new[]
                                                          {
                                                              new SQLiteParameter("@orderId", orderId)
                                                          });
        }

        public static string SelectFirstOrderIdByState(byte state)
        {
            // Picks the oldest order in that state by created_time, and orders with equal times
            // come back in no defined order.
            return (string)SqliteHelper.Instance.ExecuteScalar("select id from t_notice_order where state = @state order by created_time asc limit 1", new[]
            {
                new SQLiteParameter("@state", state)
            });
        }

        public static long SelectCountByState(byte state)
        {
            // count(1) always yields one row, which Convert turns into a long, so the result is 0
            // when nothing matches.
            return Convert.ToInt64(SqliteHelper.Instance.ExecuteScalar("select count(1) from t_notice_order where state = @state", new[]
            {
                new SQLiteParameter("@state", state)
            }));
        }

        public static void DeleteById(string orderId)
        {
            // An empty id returns without touching the database.
            if (string.IsNullOrEmpty(orderId))
            {
                return;
            }
            // The header row is deleted first and its detail rows second, as two separate
            // statements.
            SqliteHelper.Instance.ExecuteNonQuery("delete from t_notice_order where id = @orderId", new [] 
            {
                new SQLiteParameter("@orderId", orderId)
            });
            SqliteHelper.Instance.ExecuteNonQuery("delete from t_notice_order_detail where order_id = @orderId", new []
            {
                new SQLiteParameter("@orderId", orderId)
            });
        }

        public static void DeleteDeal()
        {
            // Keeps only headers whose state is 2. The detail delete must run after it, so that it
            // also removes the details of the headers just deleted, as well as any other orphaned
            // details.
            SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_notice_order WHERE state != 2");
            SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_notice_order_detail WHERE order_id NOT IN (select id from t_notice_order)");
        }
    }
}
