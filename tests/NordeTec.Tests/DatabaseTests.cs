/*
 * Tests for the SQLite helper and the system parameters, each run against a database rebuilt by
 * TestDatabase.Fresh. They check that Init creates the schema on a new file and leaves an existing
 * file alone, that Update and InsertOrUpdate change only the properties that are set, that
 * DropAllData empties the tables, and that a parameter is read back from the table once the cache
 * is cleared.
 */
using System;
using System.Data.SQLite;
using NordeTec.common;
using NordeTec.common.cache;
using NordeTec.employee.model;
using NordeTec.system.model;
using Xunit;

namespace NordeTec.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test method, so this runs before
        /// each Fact and no rows from one test are seen by another.
        /// </summary>
        public DatabaseTests()
        {
            TestDatabase.Fresh();
        }

        /// <summary>
        /// Indexing the result with [0] throws when no row has this id, so a missing row fails the
        /// test instead of yielding null.
        /// </summary>
        private static Employee Read(string id)
        {
            return SqliteHelper.Instance.Query<Employee>("select * from t_employee where id = @id", new SQLiteParameter("@id", id))[0];
        }

        [Fact]
        public void InitCreatesEveryTableOnANewFileAndLeavesAnExistingFileAlone()
        {
            // The pattern counts tables whose names begin with "t_". The underscore is escaped
            // because in LIKE a bare _ matches any single character.
            var tables = Convert.ToInt32(SqliteHelper.Instance.ExecuteScalar(
                "select count(*) from sqlite_master where type = 'table' and name like 't\\_%' escape '\\'"));
            Assert.Equal(18, tables);
            Assert.Equal("258", SystemParam.Get("inner_version"));

            // Setting a parameter, running Init again and clearing the cache makes Get read the
            // row back from the table. The value surviving shows that a second Init on an existing
            // file neither recreates nor reseeds it.
            SystemParam.Set("mac", "00-11-22-33-44-55");
            SqliteHelper.Instance.Init();
            ParamCacheUtils.Clear();
            Assert.Equal("00-11-22-33-44-55", SystemParam.Get("mac"));
        }

        [Fact]
        public void UpdateChangesOnlyTheNonNullPropertiesOfTheRowWithThatKey()
        {
            SqliteHelper.Instance.Insert(new Employee { Id = "e1", EmployeeCode = "0001", EmployeeName = "张三", Password = "old", EnableFlag = 1 });
            SqliteHelper.Instance.Insert(new Employee { Id = "e2", EmployeeCode = "0002", EmployeeName = "李四", Password = "old", EnableFlag = 1 });

            // Only Id, Password and Permission are set here. The test expects the null properties
            // to keep their stored values (name, enable flag), and the update to be keyed on Id,
            // so that e2 stays unchanged.
            SqliteHelper.Instance.Update(new Employee { Id = "e1", Password = "new", Permission = "zf" });

            var changed = Read("e1");
            Assert.Equal("new", changed.Password);
            Assert.Equal("zf", changed.Permission);
            Assert.Equal("张三", changed.EmployeeName);
            Assert.Equal((byte)1, changed.EnableFlag);
            Assert.Equal("old", Read("e2").Password);
        }

        [Fact]
        public void InsertOrUpdateInsertsANewRowThenUpdatesIt()
        {
            SqliteHelper.Instance.InsertOrUpdate(new Employee { Id = "e1", EmployeeCode = "0001", EmployeeName = "张三", Password = "p" });
            // The first call finds no row e1 and inserts it. This second call finds the row and
            // changes only the name. The code "0001" is kept and only one row exists.
            SqliteHelper.Instance.InsertOrUpdate(new Employee { Id = "e1", EmployeeName = "张三丰" });

            Assert.Single(SqliteHelper.Instance.Query<Employee>("select * from t_employee"));
            Assert.Equal("张三丰", Read("e1").EmployeeName);
            Assert.Equal("0001", Read("e1").EmployeeCode);
        }

        [Fact]
        public void DropAllDataEmptiesTheTables()
        {
            SqliteHelper.Instance.Insert(new Employee { Id = "e1", EmployeeCode = "0001", EmployeeName = "张三", Password = "p" });
            SystemParam.Set("username", "shop001");

            SqliteHelper.Instance.DropAllData();

            Assert.Empty(SqliteHelper.Instance.Query<Employee>("select * from t_employee"));
            // ExecuteScalar gives null when no row matches, so this shows that the parameter row
            // is deleted and not merely blanked.
            Assert.Null(SqliteHelper.Instance.ExecuteScalar("select value from t_system_param where key = 'username'"));
        }

        [Fact]
        public void AParameterSetIsReadBackAndSurvivesAClearedCache()
        {
            SystemParam.Set("username", "shop001");
            SystemParam.Set("username", "shop002");

            // Clearing the cache forces Get to read the table, which proves that the second Set
            // overwrote the stored row and not just the cached value.
            ParamCacheUtils.Clear();
            Assert.Equal("shop002", SystemParam.Get("username"));
        }
    }
}
