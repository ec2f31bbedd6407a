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
            return SqliteHelper.Instance.Query<Supplier>("select * from t_supplier where enable_flag = 1 order by px asc");
        }
    }
}
