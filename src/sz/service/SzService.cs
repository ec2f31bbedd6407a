/*
 * Static SQLite access for expense types in table t_supplier_sz_type, going through the shared
 * SqliteHelper instance.
 */
using System.Data.SQLite;
using System.Collections.Generic;
using NordeTec.common;
using NordeTec.sz.model;

namespace NordeTec.sz.service {
    public static class SzService {
        /// <summary>
        /// 查询所有支出类型
        /// </summary>
        /// <returns>支出类型列表集合</returns>
        public static List<SupplierSzType> SelectSzTypes() {
            // Only rows with enable_flag = 1 are returned.
            return SqliteHelper.Instance.Query<SupplierSzType>("select * from t_supplier_sz_type where enable_flag = 1");
        }

        public static int DeleteSzTypeById(string id) {
            // A null or blank id returns 0 without touching the database.
            if (string.IsNullOrWhiteSpace(id)) return 0;
            const string sql = "DELETE FROM t_supplier_sz_type WHERE id = @id";
            // The id is bound as a parameter rather than concatenated into the SQL.
            var parameters = new[] {
                new SQLiteParameter("@id", id),
            };
            return SqliteHelper.Instance.ExecuteNonQuery(sql, parameters);
        }
    }
}
