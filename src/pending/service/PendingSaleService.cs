/*
 * Static data-access helpers for held sales: header rows in t_pending_sale and their line items in
 * t_pending_sale_product, linked by sale_id. Every method sends its SQL through the shared
 * SqliteHelper.Instance with bound parameters, and each call stands alone with no required order.
 * A header or item state of 1 marks it as outstanding: the list and count queries read only those
 * rows, and the cleanup removes the rest.
 */
using NordeTec.common;
using NordeTec.pending.model;
using System.Collections.Generic;
using System.Data.SQLite;

namespace NordeTec.pending.service {
    /// <summary>
    /// 挂单查询公共类
    /// </summary>
    public static class PendingSaleService {
        /// <summary>
        /// 删除无用挂单单据
        /// </summary>
        public static void DeleteUnnecessaryPendingSale() {
            // In SQL, a NULL state makes "!= 1" unknown rather than true, so rows with no state
            // survive this cleanup along with the state-1 rows.
            var sql1 = "delete from t_pending_sale where state != 1";
            var sql2 = "delete from t_pending_sale_product where state != 1";
            SqliteHelper.Instance.ExecuteNonQuery(sql1);
            SqliteHelper.Instance.ExecuteNonQuery(sql2);
        }

        /// <summary>
        /// 根据挂单单据的 id 删除挂单信息
        /// 同时也会把挂单商品删除
        /// </summary>
        /// <param name="id">挂单单据 id</param>
        public static void DeleteById(string id) {
            if (string.IsNullOrWhiteSpace(id)) return;

            // The header is deleted first and its items second, as two separate statements matched
            // on id and sale_id respectively.
            SqliteHelper.Instance.ExecuteNonQuery(
                "DELETE FROM t_pending_sale WHERE id = @id",
                new SQLiteParameter("@id", id));

            SqliteHelper.Instance.ExecuteNonQuery(
                "DELETE FROM t_pending_sale_product WHERE sale_id = @id",
                new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// 查询挂单信息
        /// 按挂单时间倒排
        /// </summary>
        /// <param name="pageIndex">第几页</param>
        /// <param name="pageSize">每页多少条记录</param>
        /// <returns></returns>
        public static List<PendingSale> SelectPendingSales(long pageIndex = 0, long pageSize = 13) {
            // pageIndex is bound unchanged as the LIMIT offset, so it counts rows rather than
            // pages. For example, pageIndex 13 with pageSize 13 skips 13 rows and returns the next
            // 13. The LEFT JOINs keep headers whose supplier or creating employee is missing,
            // leaving those name and code columns null.
            var sql = @"SELECT s.*, su.supplier_name, su.supplier_code, e.employee_code, e.employee_name FROM t_pending_sale s LEFT JOIN t_supplier su on s.supplier_id = su.id LEFT JOIN t_employee e on s.created_user = e.id WHERE s.state = 1 order by s.created_time desc limit @start, @PageSize";
            return SqliteHelper.Instance.Query<PendingSale>(sql,
                new SQLiteParameter("@start", pageIndex),
                new SQLiteParameter("@PageSize", pageSize));
        }

        /// <summary>
        /// 根据挂单 id 查询挂单商品信息
        /// </summary>
        /// <param name="id">挂单 id</param>
        /// <returns></returns>
        public static List<PendingSaleProduct> SelectPendingSaleDetailsBySaleId(string id) {
            // A blank id yields null rather than an empty list, so callers must check for null.
            // Items come back in ascending px order.
            if (string.IsNullOrWhiteSpace(id)) return null;
            var sql = @"select d.*, ss.supplier_name, ptm.product_code, ptm.product_name, ptm.product_spec, pp.product_package_name from t_pending_sale_product d left join t_supplier ss on d.supplier_id = ss.id left join t_product_template ptm on d.product_template_id = ptm.id left join t_product_package pp on ptm.product_package_id = pp.id where d.sale_id = @saleId order by d.px asc";
            return SqliteHelper.Instance.Query<PendingSaleProduct>(sql, new SQLiteParameter("@saleId", id));
        }

        /// <summary>
        /// 挂单单据未处理的条目数
        /// </summary>
        /// <returns></returns>
        public static long SelectOutstandingPendingSalesCount() {
            var sql = @"select count(*) from t_pending_sale where state = 1";
            var obj = SqliteHelper.Instance.ExecuteScalar(sql);
            // The cast expects the scalar to arrive boxed as a long. Any other runtime type throws
            // InvalidCastException.
            return (long)obj;
        }

        /// <summary>
        /// 更新批次状态
        /// 更新这批次的状态为 state
        /// 1：未付款；2：撤单；3：已结算消费
        /// </summary>
        /// <param name="supplyBatchId">批次 id</param>
        /// <param name="state">状态</param>
        public static void UpdatePendingSaleProductBatchStateByBatchId(string supplyBatchId, int? state) {
            if (string.IsNullOrWhiteSpace(supplyBatchId) || !state.HasValue) return;
            // Only rows whose supply_batch_state is currently 1, 2 or 3 are changed, so rows with
            // a null or other state keep their value.
            SqliteHelper.Instance.ExecuteNonQuery(@"update t_pending_sale_product set supply_batch_state = @state where supply_batch_state in (1,2,3) AND supply_batch_id = @supplyBatchId",
                new SQLiteParameter("@state", state),
                new SQLiteParameter("@supplyBatchId", supplyBatchId));
        }

        /// <summary>
        /// 更新批次状态
        /// 更新该商品的批次状态为 state
        /// 1：未付款；2：撤单；3：已结算消费
        /// </summary>
        /// <param name="productId">商品 id</param>
        /// <param name="state">状态</param>
        public static void UpdatePendingSaleProductBatchStateByProductId(string productId, int? state) {
            if (string.IsNullOrWhiteSpace(productId) || !state.HasValue) return;
            // Unlike the batch variant, this has no filter on the current state. It rewrites the
            // state of every item row for the product across all held sales.
            SqliteHelper.Instance.ExecuteNonQuery(@"update t_pending_sale_product set supply_batch_state = @state where product_id = @productId",
                new SQLiteParameter("@state", state),
                new SQLiteParameter("@productId", productId));
        }

        /// <summary>
        /// 删除挂单商品信息
        /// </summary>
        /// <param name="ids">id 的数组</param>
        public static void DeletePendingSaleProductByIds(List<string> ids) {
            if (ids == null || ids.Count == 0) return;
            // The loop builds one placeholder per id. For three ids it produces ",@p0,@p1,@p2",
            // and Substring(1) strips the leading comma to give "id In (@p0,@p1,@p2)". Duplicate
            // ids only repeat a match.
            var sql = ""; var index = 0;
            var parameters = new SQLiteParameter[ids.Count];
            foreach (var id in ids) {
                sql += ",@p" + index;
                parameters[index] = new SQLiteParameter("@p" + index, id);
                index++;
            }
            SqliteHelper.Instance.ExecuteNonQuery("delete from t_pending_sale_product where id In (" + sql.Substring(1) + ")", parameters);
        }

        /// <summary>
        /// 更新会员信息
        /// </summary>
        /// <param name="vipId">会员 id</param>
        /// <param name="vipName">会员姓名</param>
        /// <param name="vipMobilePhone">会员电话</param>
        public static void UpdateVipByVipId(string vipId, string vipName, string vipMobilePhone) {
            // The method needs a vip id plus at least one non-blank value. Blank values are never
            // written, so this method cannot clear a stored name or phone.
            if (string.IsNullOrWhiteSpace(vipId) || (string.IsNullOrWhiteSpace(vipName) && string.IsNullOrWhiteSpace(vipMobilePhone))) return;
            var sql = "update t_pending_sale set";
            if (!string.IsNullOrWhiteSpace(vipName)) {
                sql += " vip_name = @vipName";
            }
            if (!string.IsNullOrWhiteSpace(vipMobilePhone)) {
                // The comma is added only when both columns are set. With only a phone, the SQL
                // becomes "update t_pending_sale set vip_mobile_phone = @vipMobilePhone where
                // vip_id = @vipId".
                if (!string.IsNullOrWhiteSpace(vipName)) sql += ",";
                sql += " vip_mobile_phone = @vipMobilePhone";
            }
            // Every header carrying this vip id is updated, whatever its state.
            sql += " where vip_id = @vipId";
            SqliteHelper.Instance.ExecuteNonQuery(sql,
                new SQLiteParameter("@vipName", vipName),
                new SQLiteParameter("@vipMobilePhone", vipMobilePhone),
                new SQLiteParameter("@vipId", vipId));
        }
    }
}
