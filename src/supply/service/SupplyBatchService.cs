/*
 * Deletes one supply batch row from the local SQLite table by id, using a parameterized statement.
 */
using System.Data.SQLite;
using NordeTec.common;

namespace NordeTec.supply.service
{
    /// <summary>
    /// 进货批次业务类
    /// </summary>
    public static class SupplyBatchService
    {
        /// <summary>
        /// 批次删除（批次下的商品由 ProductService.DeleteBySupplyBatchId 删除）
        /// </summary>
        public static int DeleteById(string id)
        {
            // A blank id returns 0 affected rows without running the statement.
            if (string.IsNullOrWhiteSpace(id))
                return 0;
            string sql = "DELETE FROM t_supply_batch WHERE id = @id";
            return SqliteHelper.Instance.ExecuteNonQuery(sql, new SQLiteParameter("@id", id));
        }
    }
}
