using System.Data.SQLite;
using NordeTec.common;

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
    }
}
