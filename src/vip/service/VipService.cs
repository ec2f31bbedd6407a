/*
 * Provides static reads and a delete on the t_vip table through the shared SqliteHelper instance,
 * binding each id as a parameter. A blank id returns early without querying.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using NordeTec.common;
using NordeTec.vip.model;

namespace NordeTec.vip.service {
    public static class VipService {
        public static List<Vip> SelectAll() {
            // Rows are ordered ascending by the px column.
            return SqliteHelper.Instance.Query<Vip>("select * from t_vip order by px asc");
        }

        public static Vip SelectVipById(string vipId) {
            // A whitespace-only id still reaches the query here, unlike in the other methods. When
            // several rows match, only the first is returned.
            if (string.IsNullOrEmpty(vipId)) return null;
            var r = SqliteHelper.Instance.Query<Vip>("select * from t_vip where id = @vipId", new SQLiteParameter("@vipId", vipId));
            if (r != null && r.Count > 0) return r[0];
            return null;
        }

        public static decimal SelectAccountBalance(string vipId) {
            if (string.IsNullOrWhiteSpace(vipId)) return 0;
            var ret = SqliteHelper.Instance.ExecuteScalar("select account_balance from t_vip where id = @vipId", new SQLiteParameter("@vipId", vipId));
            // Returns 0 both for a blank id and when the scalar is null, so a missing member and a
            // zero balance look the same to callers.
            if (ret != null) return Convert.ToDecimal(ret);
            return 0;
        }

        public static int DeleteById(string id) {
            if (string.IsNullOrWhiteSpace(id)) return 0;
            // Returns the affected row count, which is 0 when nothing matched.
            return SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_vip WHERE id = @id", new SQLiteParameter("@id", id));
        }
    }
}
