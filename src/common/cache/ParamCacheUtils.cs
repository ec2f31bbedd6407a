/*
 * Caches string values from three SQLite key/value tables in per-table concurrent maps, reading
 * the table on a miss and writing through on Set; Clear drops every cached value, so the next Get
 * rereads the database.
 */
using System.Collections.Concurrent;
using System.Data.SQLite;
using System.Linq;

namespace NordeTec.common.cache {
    public static class ParamCacheUtils {
        private static readonly ConcurrentDictionary<string, string> SystemParamMap =
            new ConcurrentDictionary<string, string>();
        
        private static readonly ConcurrentDictionary<string, string> TenantConfigMap =
            new ConcurrentDictionary<string, string>();
        
        private static readonly ConcurrentDictionary<string, string> PrintConfigMap =
            new ConcurrentDictionary<string, string>();

        /// <summary>
        /// table must be one of the three constants below; any other name gets no map from
        /// GetCacheMap, and the ContainsKey call then throws.
        /// </summary>
        public static string Get(string key, string table) {

            ConcurrentDictionary<string, string> cacheMap = GetCacheMap(table);

            // Only a non-empty cached value counts as a hit; null or empty values are queried
            // again on every call and the result is cached again.
            if (cacheMap.ContainsKey(key)) {
                if (!string.IsNullOrEmpty(cacheMap[key])) {
                    return cacheMap[key];
                }
            }

            string value = (string) SqliteHelper.Instance.ExecuteScalar(
                "select value from " + table + " where key = @key",
                new[] {new SQLiteParameter("@key", key)});

            cacheMap[key] = value;

            return value;

        }

        public static void Set(string key, string value, string table) {
            string sql;
            // A non-null Get result means a row exists and selects UPDATE over INSERT. The cache
            // is updated before the database write, and a null key or value is stored in the table
            // as an empty string.
            string dbValue = Get(key, table);
            
            if (dbValue != null) {
                sql = "Update {0} set value = @value where key = @key";
            } else {
                sql = "Insert into {0} (key, value) values(@key, @value)";
            }
            
            ConcurrentDictionary<string, string> cacheMap = GetCacheMap(table);
            
            cacheMap[key] = value;

            SqliteHelper.Instance.ExecuteNonQuery(string.Format(sql, table),
                new[] {
                    new SQLiteParameter("@key", key ?? string.Empty),
                    new SQLiteParameter("@value", value ?? string.Empty)
                });
            
        }

        public static void Clear() {
            
            SystemParamMap.Clear();
            
            TenantConfigMap.Clear();

            PrintConfigMap.Clear();
        }

        public const string SystemParamTable = "t_system_param";

        public const string TenantConfigTable = "t_tenant_config";

        public const string PrintConfigTable = "t_print_config";
        
        
        private static ConcurrentDictionary<string, string> GetCacheMap(string table) {
            
            switch (table) {
                case SystemParamTable:
                    return SystemParamMap;
                case PrintConfigTable:
                    return PrintConfigMap;
                case TenantConfigTable:
                    return TenantConfigMap;
            }

            return null;
        }
    }
}
