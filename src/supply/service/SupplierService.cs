/*
 * Runs parameterized SQLite statements on the local t_supplier table to delete suppliers, list
 * them and read their balances.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using NordeTec.common;
using NordeTec.supply.model;

namespace NordeTec.supply.service
{
    /// <summary>
    /// 供应商业务类
    /// </summary>
    public static class SupplierService
    {
        /// <summary>
        /// 供应商删除
        /// </summary>
        public static int DeleteById(string id)
        {
            // A blank id deletes nothing and reports 0 rows without touching the database.
            if (string.IsNullOrWhiteSpace(id))
                return 0;
            string sql = "DELETE FROM t_supplier WHERE id = @id";
            return SqliteHelper.Instance.ExecuteNonQuery(sql, new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// 查询所有启用的供应商
        /// </summary>
        public static List<Supplier> SelectAll()
        {
            // Returns only rows with enable_flag 1, sorted by px ascending.
            return SqliteHelper.Instance.Query<Supplier>("select * from t_supplier where enable_flag = 1 order by px asc");
        }

        /// <summary>
        /// 货主的货款余额 (本地 t_supplier)，没有该货主时为 0
        /// </summary>
        public static decimal SelectAccountBalance(string supplierId)
        {
            if (string.IsNullOrWhiteSpace(supplierId))
                return 0;
            var ret = SqliteHelper.Instance.ExecuteScalar("select account_balance from t_supplier where id = @id", new SQLiteParameter("@id", supplierId));
            // ExecuteScalar gives null when no row matches, and that yields 0 here; any other
            // value is converted to decimal.
            if (ret != null) return Convert.ToDecimal(ret);
            return 0;
        }
    }
}
