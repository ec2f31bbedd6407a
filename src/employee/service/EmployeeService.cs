/*
 * Reads and deletes rows of t_employee through the shared SqliteHelper instance, passing values as
 * named SQLite parameters. A lookup returns null for a null or empty key or when no row matches,
 * and takes the first row when several match. Listing and lookup by code see only rows with
 * enable_flag = 1, while lookup and deletion by id ignore that flag.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using NordeTec.common;
using NordeTec.employee.model;

namespace NordeTec.employee.service {
    /// <summary>
    ///     员工服务
    /// </summary>
    public class EmployeeService {
        /// <summary>
        ///     查询所有员工
        /// </summary>
        public static List<Employee> SelectAllEmployee() {
            var list = SqliteHelper.Instance.Query<Employee>("select * from t_employee where enable_flag = 1 order by employee_code asc");
            return list;
        }
        
        
        /// <summary>
        ///     根据Id查询员工
        /// </summary>
        public static Employee SelectById(string id) {
            if (string.IsNullOrEmpty(id)) return null;
            var list = SqliteHelper.Instance.Query<Employee>("select * from t_employee where id = @id",
                new SQLiteParameter("@id", id));
            if (list == null || list.Count==0 ) return null;
            return list[0];
        }
        
        public static Employee SelectEmployeeByCode(string employeeCode) {
            if (string.IsNullOrEmpty(employeeCode)) return null;
            var list = SqliteHelper.Instance.Query<Employee>("select * from t_employee where employee_code=@employeeCode AND enable_flag = 1 ",
                new SQLiteParameter("@employeeCode", employeeCode));
            if (list != null && list.Count > 0) {
                return list[0];
            }
            return null;
        }

        
        /// <summary>
        ///     删除指定Id员工
        /// </summary>
        public static int DeleteById(string id) {
            // Returns 0 without touching the database for a null, empty or whitespace id;
            // otherwise it returns the result of ExecuteNonQuery.
            if (string.IsNullOrWhiteSpace(id)) return 0;
            var rtn = SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_employee WHERE id = @id", new SQLiteParameter("@id", id));
            return rtn;
        }
    }
}
