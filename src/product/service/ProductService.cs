/*
 * Static data-access methods for products, product templates and product packages, each building a
 * SQL statement and running it through SqliteHelper.Instance. The product queries join product
 * rows to their supply batch, template, package and supplier rows so the returned objects carry
 * display columns as well. Lookups by a list of ids expand an IN clause into one named parameter
 * per id. The batch sort direction comes from tenant config and passes through SafeSortOrder
 * before it is spliced into ORDER BY. The delete methods skip the database entirely when given a
 * blank id.
 */
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.product.model;
using NordeTec.inventory.model;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using NordeTec.app;
using NordeTec.tenant.model;

namespace NordeTec.product.service
{
    /// <summary>
    /// 产品业务类
    /// </summary>
    public class ProductService
    {

        /// <summary>
        /// 查询所有供应商产品模板
        /// </summary>
        public static List<ProductTemplate> SelectAllProductTemplatesBySupplierId(string supplierId)
        {
            // The LEFT JOIN keeps templates that have no package, whose package name then comes
            // back null; rows are ordered by the template's px column.
            string sql = "SELECT pt.*, pp.product_package_name FROM t_product_template pt LEFT JOIN t_product_package pp ON pt.product_package_id = pp.id " +
                "WHERE pt.supplier_id = @supplierId order by pt.px asc";
            return SqliteHelper.Instance.Query<ProductTemplate>(sql, new SQLiteParameter("@supplierId", supplierId));
        }

        /// <summary>
        /// 根据产品id查询
        /// </summary>
        public static List<Product> SelectByIds(List<string> ids)
        {
            // Null or empty input returns null rather than an empty list, so callers must check
            // for null.
            if (ids == null || ids.Count == 0)
                return null;
            
            string sql = "SELECT p.*, s.supplier_name, ptm.product_code, ptm.product_name, ptm.product_spec, pp.product_package_name " +
                "FROM t_product p LEFT JOIN t_product_template ptm ON p.product_template_id = ptm.id " +
                "LEFT JOIN t_product_package pp ON ptm.product_package_id = pp.id LEFT JOIN t_supplier s ON s.id = p.supplier_id " +
                "WHERE p.id IN (";
            // For ids ["a","b"] the loop appends "@p0,@p1," and fills two parameters in the same
            // order.
            int i = 0;
            SQLiteParameter[] paramsList = new SQLiteParameter[ids.Count];
            foreach (string id in ids)
            {
                string pName = "@p" + i;
                sql += pName + ",";
                paramsList[i] = new SQLiteParameter(pName, id);
                i++;
            }

            // The count check above guarantees at least one appended name, so the last character
            // is always a comma; cutting it gives "IN (@p0,@p1)".
            sql = sql.Substring(0, sql.Length - 1) + ")";
            
            return SqliteHelper.Instance.Query<Product>(sql, paramsList);
        }
        /// <summary>
        /// 查询产品包
        /// </summary>
        public static ProductPackage SelectProductPackageById(string productPackageId)
        {
            if (string.IsNullOrWhiteSpace(productPackageId))
                return null;

            string sql = "select * from t_product_package where id = @ppId";
            List<ProductPackage> list = SqliteHelper.Instance.Query<ProductPackage>(sql, new SQLiteParameter("@ppId", productPackageId));

            // If several rows share the id, only the first returned row is used; no match gives
            // null.
            if (list != null && list.Count > 0)
                return list[0];

            return null;
        }
        /// <summary>
        /// 产品信息查询(通过物联供应商id)
        /// </summary>
        public static List<Product> SelectAllProducts(string supplierId, OrderStateEnum orderStateEnum)
        {
            // Only the text "DESC", in any case and ignoring surrounding spaces, sorts batches
            // descending; anything else, including null, gives ascending.
            string batchSort = SafeSortOrder(TenantConfig.GetBatchSort());

            if (string.IsNullOrWhiteSpace(supplierId) || orderStateEnum == null)
                return null;

            // The INNER JOIN on supply batch, with the state condition, drops products whose batch
            // is missing or in another state; the remaining joins are LEFT, so a missing template,
            // package or supplier only leaves those columns null.
            string sql = "SELECT p.*, sb.batch_code as supply_batch_code, sb.state as supply_batch_state, s.supplier_name, sb.car_no, ptm.product_code, ptm.product_name, ptm.pinyin, ptm.product_spec, " +
                "ptm.produce_address, ptm.image_name, pp.id as product_package_id, pp.product_package_name FROM t_product p " +
                "INNER JOIN t_supply_batch sb ON p.supply_batch_id = sb.id AND sb.state = @state " +
                "LEFT JOIN t_product_template ptm ON p.product_template_id = ptm.id " +
                "LEFT JOIN t_product_package pp ON ptm.product_package_id = pp.id " +
                "LEFT JOIN t_supplier s ON s.id = p.supplier_id " +
                "WHERE p.supplier_id = @supplierId " +
                $"ORDER BY p.supply_batch_id {batchSort}, ptm.px ASC";

            return SqliteHelper.Instance.Query<Product>(sql, new SQLiteParameter("@supplierId", supplierId), 
                new SQLiteParameter("@state", orderStateEnum.Code));
        }
        /// <summary>
        /// 产品信息查询(通过供应商id)
        /// </summary>
        public static List<Product> SelectAllProducts(List<string> supplierIds, OrderStateEnum orderStateEnum)
        {
            // Null or empty supplier ids, or a null state, return null without querying.
            if (supplierIds == null || supplierIds.Count == 0 || orderStateEnum == null)
                return null;

            string batchSort = SafeSortOrder(TenantConfig.GetBatchSort());

            // "ids" inside IN (ids) is placeholder text, replaced further down with the generated
            // parameter names.
            string sql = "SELECT p.*, sb.batch_code as supply_batch_code, sb.state as supply_batch_state, s.supplier_name, sb.car_no, ptm.product_code, ptm.product_name, ptm.pinyin, ptm.product_spec, " +
                "ptm.produce_address, ptm.image_name, pp.id as product_package_id, pp.product_package_name FROM t_product p " +
                "INNER JOIN t_supply_batch sb ON p.supply_batch_id = sb.id AND sb.state = @state " +
                "LEFT JOIN t_product_template ptm ON p.product_template_id = ptm.id " +
                "LEFT JOIN t_product_package pp ON ptm.product_package_id = pp.id " +
                "LEFT JOIN t_supplier s ON s.id = p.supplier_id " +
                "WHERE p.supplier_id IN (ids) " +
                $"ORDER BY p.supply_batch_id {batchSort}, ptm.px ASC";
            
            string ids = "";
            // One slot more than the supplier count, because @state is stored after all the
            // supplier parameters.
            SQLiteParameter[] paramsList = new SQLiteParameter[supplierIds.Count + 1];
            int i = 0;
            foreach (string item in supplierIds)
            {
                // Each name gets a leading comma; with two suppliers this builds ",@p0,@p1", and
                // Substring(1) below turns that into "@p0,@p1".
                ids += ",@p" + i;
                paramsList[i] = new SQLiteParameter("@p" + i, item);
                i++;
            }

            // After the loop, i equals supplierIds.Count, which is the extra last slot.
            paramsList[i] = new SQLiteParameter("@state", orderStateEnum.Code);
            // The text "ids" occurs in this statement only inside "IN (ids)", so Replace changes
            // just the placeholder.
            sql = sql.Replace("ids", ids.Substring(1));

            return SqliteHelper.Instance.Query<Product>(sql, paramsList);
        }
        /// <summary>
        /// (库存专用)产品信息查询
        /// </summary>
        public static List<InventoryProduct> SelectAllInventoryProducts(string supplierId, OrderStateEnum orderStateEnum)
        {
            // Same join and ordering as SelectAllProducts but without product_spec, mapped to
            // InventoryProduct, and with no checks on its arguments.
            string batchSort = SafeSortOrder(TenantConfig.GetBatchSort());

            string sql = "SELECT p.*, sb.batch_code as supply_batch_code, sb.state as supply_batch_state, s.supplier_name, sb.car_no, ptm.product_code, ptm.product_name, ptm.pinyin, " +
                "ptm.produce_address, ptm.image_name, pp.id as product_package_id, pp.product_package_name FROM t_product p " +
                "INNER JOIN t_supply_batch sb ON p.supply_batch_id = sb.id AND sb.state = @state " +
                "LEFT JOIN t_product_template ptm ON p.product_template_id = ptm.id " +
                "LEFT JOIN t_product_package pp ON ptm.product_package_id = pp.id " +
                "LEFT JOIN t_supplier s ON s.id = p.supplier_id " +
                "WHERE p.supplier_id = @supplierId " +
                $"ORDER BY p.supply_batch_id {batchSort}, ptm.px ASC";

            return SqliteHelper.Instance.Query<InventoryProduct>(sql, new SQLiteParameter("@supplierId", supplierId),
                new SQLiteParameter("@state", orderStateEnum.Code));
        }
        /// <summary>
        /// 产品信息删除（通过批次id）
        /// </summary>
        public static void DeleteBySupplyBatchId(string batchId)
        {
            // A blank batch id returns without running the delete.
            if (string.IsNullOrWhiteSpace(batchId))
                return;

            // Removes every product row belonging to the batch.
            string sql = "DELETE FROM t_product WHERE supply_batch_id = @batchId";
            SqliteHelper.Instance.ExecuteNonQuery(sql, new SQLiteParameter("@batchId", batchId));
        }
        /// <summary>
        /// 产品模板删除
        /// </summary>
        public static int DeleteProductTemplateById(string id)
        {
            // A blank id returns 0 without a query; otherwise the result of ExecuteNonQuery is
            // returned.
            if (string.IsNullOrWhiteSpace(id))
                return 0;
            string sql = "DELETE FROM t_product_template WHERE id = @id";
            return SqliteHelper.Instance.ExecuteNonQuery(sql, new SQLiteParameter("@id", id));
        }
        
        /// <summary>
        /// 产品包删除
        /// </summary>
        public static int DeleteProductPackageById(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return 0;
            string sql = "DELETE FROM t_product_package WHERE id = @id";
            return SqliteHelper.Instance.ExecuteNonQuery(sql, new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// 产品删除
        /// </summary>
        public static int DeleteById(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return 0;
            string sql = "DELETE FROM t_product WHERE id = @id";
            return SqliteHelper.Instance.ExecuteNonQuery(sql, new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// Because the result is interpolated straight into SQL, the output is limited to the two
        /// fixed keywords "DESC" and "ASC".
        /// </summary>
        private static string SafeSortOrder(string sort)
        {
            return "DESC".Equals(sort?.Trim(), StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
        }
    }
}
