/*
 * Maps attributed entity objects to rows of a local SQLite database file in the application's base
 * directory, and creates that file's tables the first time it is missing. Entity classes and their
 * properties carry ByTable attributes. The Generate*Sql methods read these by reflection to build
 * parameterized insert, update and delete statements, with primary-key properties forming the
 * where clause. Query reverses the mapping by matching result column names to the same attributes.
 * Every public operation opens and disposes its own connection from one shared connection string,
 * so calls share no open connection or transaction. Init is an instance method, so it runs only
 * after Instance has set the file path.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NordeTec.app;
using NordeTec.common.annotation;
using NordeTec.system.model;

namespace NordeTec.common
{
    /// <summary>
    /// A lazily created singleton; the private constructor makes Instance the only way to obtain
    /// the object.
    /// </summary>
    class SqliteHelper
    {
        /// <summary>
        /// Lock object used only while Instance creates the first object.
        /// </summary>
        private static readonly object O = new object();
        /// <summary>
        /// Holds the single object; it stays null until Instance is first read.
        /// </summary>
        private static SqliteHelper _instance;
        /// <summary>
        /// Connection string for the database file beside the executable; each method builds a
        /// fresh SQLiteConnection from it.
        /// </summary>
        private readonly string _conStr;

        /// <summary>
        /// Static, yet assigned only in the instance constructor; because Init is an instance
        /// method, the path is set before Init reads it.
        /// </summary>
        private static string _dbPath;

        /// <summary>
        /// Both values join AppDomain's base directory and the file name directly, so they rely on
        /// BaseDirectory ending with a directory separator.
        /// </summary>
        private SqliteHelper()
        {
            _conStr = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + @"RenreTec.db";
            _dbPath = AppDomain.CurrentDomain.BaseDirectory + @"RenreTec.db";
        }

        /// <summary>
        /// All callers share this one object; it holds no per-call state beyond the connection
        /// string and path.
        /// </summary>
        public static SqliteHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the object exists,
                // and the inner test stops two threads that both passed the outer test from each
                // constructing one.
                if (_instance == null)
                {
                    lock (O)
                    {
                        if (_instance == null)
                            _instance = new SqliteHelper();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Creates the database and its tables only when the file is absent. An existing file is
        /// left untouched, so any table missing from an existing file is not created here.
        /// </summary>
        public void Init()
        {
            var flag = File.Exists(_dbPath);
            // Returning early also skips the inner_version insert, so that row is written only for
            // a new file or after DropAllData.
            if (flag) return;
            // CreateFile makes an empty database file; the tables are then created over a separate
            // connection below.
            SQLiteConnection.CreateFile(_dbPath);
            // Each TransModel carries one CREATE TABLE statement and no parameters. They run in
            // list order, but no table declares a foreign key, so the order does not affect
            // success.
            var tableArray = new List<TransModel>
            {
                new TransModel()
                {
                    // A key/value table whose key column is the primary key, so writing an
                    // existing key through a plain insert fails with a constraint error.
                    Sql = "CREATE TABLE t_system_param(" +
                          "`key` VARCHAR(64) NOT NULL," +
                          "`value` VARCHAR(128)," +
                          "PRIMARY KEY(key));"
                },
                new TransModel()
                {
                    Sql = "CREATE TABLE t_tenant_config(" +
                          "`key` VARCHAR(64) NOT NULL," +
                          "`value` VARCHAR(128)," +
                          "PRIMARY KEY(key));"
                },
                new TransModel()
                {
                    Sql = "CREATE TABLE t_tenant_info(" +
                          "`tenant_id` BIGINT(20) NOT NULL," +
                          "`username` VARCHAR(64) NOT NULL," +
                          "`tenant_name` VARCHAR(64)," +
                          "`mobile_phone` VARCHAR(20)," +
                          "`tel_phone` VARCHAR(20)," +
                          "`first_address` VARCHAR(64)," +
                          "`second_address` VARCHAR(64)," +
                          "`third_address` VARCHAR(64)," +
                          "`fourth_address` VARCHAR(128)," +
                          "`address` VARCHAR(128)," +
                          "`industry` VARCHAR(64)," +
                          "`personal_alipay_code_link` VARCHAR(128)," +
                          "`personal_wechat_code_link` VARCHAR(128)," +
                          "`personal_ylk_code_link` VARCHAR(128)," +
                          "`wm_link_code` TINYINT," +
                          "`open_id` VARCHAR(64)," +
                          "`wxacode_url` VARCHAR(128)," +
                          "`supplier_wxacode_url` VARCHAR(128)," +
                          " PRIMARY KEY (`tenant_id`));"
                },


                new TransModel()
                {
                    Sql = "CREATE TABLE t_employee(" +
                          "`id` VARCHAR(64) NOT NULL," +
                          "`employee_code` VARCHAR(64) NOT NULL," +
                          "`employee_name` VARCHAR(64) NOT NULL," +
                          "`password` VARCHAR(64) NOT NULL," +
                          "`mobile_phone` VARCHAR(20)," +
                          "`permission` VARCHAR(256)," +
                          "`enable_flag` TINYINT(1) NOT NULL default 1," +
                          "`description` VARCHAR(256)," +
                          "PRIMARY KEY(id));"
                },

                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_product("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`product_template_id` VARCHAR(64) NOT NULL,"
                        + "`supplier_id` VARCHAR(64) NOT NULL,"
                        + "`supply_batch_id` VARCHAR(64) NOT NULL,"
                        + "`supply_mode` TINYINT(1) NOT NULL,"
                        + "`sale_mode` TINYINT(1) NOT NULL DEFAULT 0,"
                        + "`package_price` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`weight_price` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`inventory_count` INTEGER(12) NOT NULL DEFAULT 0,"
                        + "`inventory_weight` DECIMAL(14, 2) NOT NULL DEFAULT 0,"
                        + "`enable_flag` TINYINT(1) NOT NULL default 1,"
                        + "`description` VARCHAR(256),"
                        + "PRIMARY KEY (`id`));"
                },
                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_product_package("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`product_package_name` VARCHAR(64) NOT NULL,"
                        + "`enable_flag` TINYINT(1) NOT NULL default 1,"
                        + "`description` VARCHAR(256),"
                        + "PRIMARY KEY (`id`));"
                },
                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_product_template("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`px` INTEGER(5),"
                        + "`supplier_id` VARCHAR(64) NOT NULL,"
                        + "`product_code` VARCHAR(64) NOT NULL,"
                        + "`product_name` VARCHAR(64) NOT NULL,"
                        + "`product_package_id` VARCHAR(64),"
                        + "`first_address` VARCHAR(64),"
                        + "`second_address` VARCHAR(64),"
                        + "`produce_address` VARCHAR(128),"
                        + "`product_spec` VARCHAR(64) ,"
                        + "`product_model` VARCHAR(64) ,"
                        + "`shelf_life` VARCHAR(64),"
                        + "`pinyin` VARCHAR(64),"
                        + "`image_name` VARCHAR(128),"
                        + "`supply_mode` TINYINT(1) NOT NULL default 0,"
                        + "`enable_flag` TINYINT(1) NOT NULL default 1,"
                        + "`description` VARCHAR(256),"
                        + "PRIMARY KEY (`id`));"
                },

    new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_vip("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`px` INTEGER(5) NOT NULL DEFAULT 0,"
                        + "`vip_code` VARCHAR(64) NOT NULL,"
                        + "`vip_name` VARCHAR(64) NOT NULL,"
                        + "`pinyin` VARCHAR(64),"
                        + "`mobile_phone` VARCHAR(16),"
                        + "`account_balance` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`tag` VARCHAR(64),"
                        + "`wechat` VARCHAR(32),"
                        + "`qq` VARCHAR(20),"
                        + "`address` VARCHAR(128),"
                        + "`email` VARCHAR(128),"
                        + "`telephone` VARCHAR(32),"
                        + "`allow_credit` TINYINT(1) NOT NULL DEFAULT 0,"
                        + "`max_credit` DECIMAL(14,2) NOT NULL DEFAULT 0 ,"
                        + "`last_credit_time` DATETIME,"
                        + "`last_bought_time` DATETIME,"
                        + "`last_balance_time` DATETIME,"
                        + "`last_balance_clear_time` DATETIME,"
                        + "`total_bought_money` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`total_bought_times` INTEGER NOT NULL DEFAULT 0,"
                        + "`did_balance_clear` TINYINT(1) NOT NULL DEFAULT 1,"
                        + "`enable_flag` TINYINT(1) NOT NULL default 1,"
                        + "`description` VARCHAR(256),"
                        + "PRIMARY KEY(id));"
                },
                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_supplier("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`px` INTEGER(5) NOT NULL DEFAULT 0,"
                        + "`supplier_code` VARCHAR(64) NOT NULL,"
                        + "`supplier_name` VARCHAR(64) NOT NULL,"
                        + "`pinyin` VARCHAR(64),"
                        + "`mobile_phone` VARCHAR(16),"
                        + "`account_balance` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`tag` VARCHAR(64),"
                        + "`wechat` VARCHAR(32),"
                        + "`qq` VARCHAR(20),"
                        + "`address` VARCHAR(128),"
                        + "`email` VARCHAR(128),"
                        + "`telephone` VARCHAR(32),"
                        + "`last_supplied_time` DATETIME,"
                        + "`last_balance_clear_time` DATETIME,"
                        + "`did_balance_clear` TINYINT(1) NOT NULL DEFAULT 1,"
                        + "`total_supplied_times` INTEGER NOT NULL DEFAULT 0,"
                        + "`enable_flag` TINYINT(1) NOT NULL default 1,"
                        + "`description` VARCHAR(256),"
                        + "PRIMARY KEY(id));"
                },
                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_pending_sale("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`document_type` VARCHAR(10) NOT NULL,"
                        + "`sale_code` VARCHAR(64) NOT NULL,"
                        + "`vip_id` VARCHAR(64) NOT NULL,"
                        + "`vip_code` VARCHAR(64),"
                        + "`vip_name` VARCHAR(64),"
                        + "`vip_mobile_phone` VARCHAR(64),"
                        + "`supplier_id` VARCHAR(64) NOT NULL,"
                        + "`notice_order_id` VARCHAR(64),"
                        + "`product_count` INTEGER(12) NOT NULL DEFAULT 0,"
                        + "`product_weight` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`sale_money` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`pre_yh_money` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`state` TINYINT(1) NOT NULL DEFAULT 1 ,"
                        + "`description` VARCHAR(256),"
                        + "`created_time` DATETIME,"
                        + "`created_timestamp` BIGINT(20),"
                        + "`created_user` VARCHAR(64),"
                        + "PRIMARY KEY(id));"
                },
                                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_pending_sale_product("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`px` INTEGER NOT NULL,"
                        + "`sale_id` VARCHAR(64) NOT NULL,"
                        + "`product_id` VARCHAR(64) NOT NULL,"
                        + "`product_template_id` VARCHAR(64) NOT NULL,"
                        + "`supplier_id` VARCHAR(64) NOT NULL,"
                        + "`supply_batch_id` VARCHAR(64) NOT NULL,"
                        + "`supply_batch_code` VARCHAR(64) NOT NULL,"
                        + "`supply_batch_state` TINYINT NOT NULL,"
                        + "`supply_car_no` VARCHAR(10),"
                        + "`product_count` INTEGER(12) NOT NULL DEFAULT 0,"
                        + "`supply_mode` TINYINT(1) NOT NULL DEFAULT 0,"
                        + "`sale_mode` TINYINT(1) NOT NULL DEFAULT 0,"
                        + "`product_weight` DECIMAL(14, 2) NOT NULL DEFAULT 0,"
                        + "`product_price` DECIMAL(14, 2) NOT NULL DEFAULT 0,"
                        + "`sale_money` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`pre_yh_money` DECIMAL(14,2) NOT NULL DEFAULT 0,"
                        + "`state` TINYINT(1) NOT NULL DEFAULT 1 ,"
                        + "PRIMARY KEY(id));"
                },

                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_supply_batch("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`batch_code` VARCHAR(64) NOT NULL,"
                        + "`supply_code` VARCHAR(64) NOT NULL,"
                        + "`supplier_id` VARCHAR(64) NOT NULL,"
                        + "`car_no` VARCHAR(10),"
                        + "`state` TINYINT NOT NULL,"
                        + "`did_data` TINYINT NOT NULL DEFAULT 0,"
                        + "PRIMARY KEY(id));"
                },

                new TransModel
                {
                    Sql =
                        "CREATE TABLE t_supplier_sz_type("
                        + "`id` VARCHAR(64) NOT NULL ,"
                        + "`sz_type_code` VARCHAR(64),"
                        + "`sz_type_name` VARCHAR(64) NOT NULL ,"
                        + "`enable_flag` TINYINT(1) NOT NULL default 1,"
                        + "`description` VARCHAR(256),"
                        + "PRIMARY KEY (`id`))"
                },
                new TransModel
                {
                    Sql =
                        "CREATE TABLE t_shift("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`on_duty_time` DATETIME NOT NULL,"
                        + "`off_duty_time` DATETIME NOT NULL,"
                        + "`created_user` VARCHAR(64) NOT NULL,"
                        + "PRIMARY KEY (`id`));"
                },
                new TransModel()
                {
                    Sql = "CREATE TABLE t_print_config("
                          + "`key` VARCHAR(64) NOT NULL,"
                          + "`value` VARCHAR(128),"
                          + "PRIMARY KEY (`key`))"
                },

                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_notice_order("
                        + "`id` VARCHAR(64) NOT NULL ,"
                        + "`order_code` VARCHAR(64) NOT NULL,"
                        + "`vip_id` VARCHAR(64),"
                        + "`device` VARCHAR(64),"
                        + "`nick_name` VARCHAR(64) ,"
                        + "`alias_name` VARCHAR(64) ,"
                        + "`state` TINYINT(1) NOT NULL,"
                        + "`address` VARCHAR(256),"
                        + "`description` VARCHAR(256),"
                        + "`created_time` DATETIME,"
                        + "`created_timestamp` BIGINT(20),"
                        + "`created_user` VARCHAR(64),"
                        + "PRIMARY KEY(id));"
                },
                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_notice_order_detail("
                        + "`id` VARCHAR(64) NOT NULL,"
                        + "`px` INTEGER NOT NULL,"
                        + "`order_id` VARCHAR(64) NOT NULL ,"
                        + "`product_count` INTEGER(12) NOT NULL ,"
                        + "`product_price` DECIMAL(14,2) NOT NULL ,"
                        + "`product_sale_mode` TINYINT(1) NOT NULL,"
                        + "`product_name` VARCHAR(64) NOT NULL,"
                        + "`supplier_name` VARCHAR(64) NOT NULL,"
                        + "`supply_batch_code` VARCHAR(64) NOT NULL,"
                        + "PRIMARY KEY(id));"
                },
                new TransModel()
                {
                    Sql =
                        "CREATE TABLE t_quick_note("
                        + "`id` INTEGER PRIMARY KEY autoincrement,"
                        + "`content` VARCHAR(64),"
                        + "`created_time` DATETIME,"
                        + "`created_timestamp` BIGINT)"
                }
            };
            // One connection runs every CREATE statement in turn. The inner catch lets the
            // remaining tables still be created when one statement fails, and the outer catch
            // covers a failure to open. Neither catch logs.
            using (var con = new SQLiteConnection(_conStr))
            {
                try
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(con))
                    {
                        foreach (var model in tableArray)
                        {
                            try
                            {
                                cmd.CommandText = model.Sql;
                                // Parameters are added only when a model supplies them; the
                                // command's parameter collection is not cleared between statements
                                // here.
                                if (model.SqLiteParameters != null) cmd.Parameters.AddRange(model.SqLiteParameters);
                                cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException ex)
                            {
                            }
                        }
                    }
                }
                catch (SQLiteException ex)
                {
                }
            }
            // The version row is written on a thread-pool task, so Init returns before it is
            // stored. Insert opens its own connection and logs a SQLite failure instead of raising
            // it.
            Task.Run(() =>
            {
                // A SystemParam is passed as a single object, so Insert takes its non-list path
                // and writes one row to the table named by SystemParam's class-level ByTable
                // attribute.
                Insert(new SystemParam("inner_version", "258"));
            });
        }

        /// <summary>
        /// Empties every table Init creates while keeping the schema, then writes the inner_version
        /// row again in the background. It always returns 1: the count of successful statements
        /// from ExecWithoutTransaction is discarded.
        /// </summary>
        public int DropAllData()
        {
            var tableArray = new List<TransModel>
            {
                new TransModel()
                {
                    // t_system_param is emptied along with the rest, which is why the version
                    // parameter is reinserted after the deletes.
                    Sql = "DELETE FROM t_system_param"
                },
                new TransModel()
                {
                    Sql = "DELETE FROM t_tenant_config"
                },
                new TransModel()
                {
                    Sql = "DELETE FROM t_tenant_info"
                },


                new TransModel()
                {
                    Sql = "DELETE FROM t_employee"
                },
                new TransModel()

                {
                    Sql = "DELETE FROM t_product"
                },
                new TransModel()

                {
                    Sql = "DELETE FROM t_product_package"
                },
                new TransModel()

                {
                    Sql ="DELETE FROM t_product_template"
                },
                new TransModel()
                {
                    Sql ="DELETE FROM t_vip"
                },
                new TransModel()
                {
                    Sql ="DELETE FROM t_supplier"
                },
                new TransModel()
                {
                    Sql ="DELETE FROM t_pending_sale"
                },
                new TransModel()
                {
                    Sql ="DELETE FROM t_pending_sale_product"
                },
                new TransModel()

                {
                    Sql ="DELETE FROM t_supply_batch"
                },
                new TransModel
                {
                    Sql =
                        "DELETE FROM t_supplier_sz_type"
                },
                new TransModel
                {
                    Sql =
                        "DELETE FROM t_shift"
                },
                new TransModel()
                {
                    Sql = "DELETE FROM t_print_config"
                },

                new TransModel()
                {
                    Sql =
                        "DELETE FROM t_notice_order"
                },
                new TransModel()
                {
                    Sql =
                        "DELETE FROM t_notice_order_detail"
                },
                new TransModel()
                {
                    Sql =
                        "DELETE FROM t_quick_note"
                },
                new TransModel()
                {
                    //清空自增的行记录
                    Sql =
                        "DELETE FROM sqlite_sequence WHERE name = 't_quick_note'"
                }
            };
            // The deletes run one at a time without a transaction, so if one fails, the tables
            // emptied before it stay empty.
            ExecWithoutTransaction(tableArray);
            // ExecWithoutTransaction is synchronous, so this insert starts only after every delete
            // has run; the caller does not wait for it.
            Task.Run(() =>
            {
                Insert(new SystemParam("inner_version", "258"));
            });
            return 1;
        }

        /// <summary>
        /// Inserts one entity, or each element when given a List&lt;&gt;. For one object it returns
        /// rows affected; for a list it returns how many statements ran without a SQLite error.
        /// Null input returns 0.
        /// </summary>
        public int Insert(object obj)
        {
            if (obj == null) { return 0; }
            // Only closed List<T> types take this branch. Arrays and other collections are treated
            // as a single entity and reach GenerateInsertSql as one object.
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var objs = (System.Collections.IEnumerable)obj; //实例转为IEnumerable
                // Copying to a List<object> makes the next call bind to Insert<T>(List<T>) with T
                // as object, because that overload matches exactly. Passing obj, whose declared
                // type is object, would call this method again.
                var objList = objs.Cast<object>().ToList();
                return Insert(objList);
            }
            else
            {
                // Null here means the object has no mapped, non-ignored property holding a value,
                // so there is nothing to insert.
                var strs = GenerateInsertSql(obj);
                if (strs == null) return 0;
                // Element 0 is the SQL text and element 1 the parameter array; all the
                // Generate*Sql methods return this same pair format.
                return ExecuteNonQuery((string)strs[0], (SQLiteParameter[])strs[1]);
            }
        }

        /// <summary>
        /// Builds one insert per element and runs them all on a single connection through
        /// ExecWithoutTransaction. Elements that yield no SQL are skipped. The result counts
        /// statements that executed without a SQLite error, not rows.
        /// </summary>
        public int Insert<T>(List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return 0;
            }
            var modelList = new List<TransModel>();
            foreach (var t in list)
            {
                var strs = GenerateInsertSql(t);
                if (strs == null) continue;
                var model = new TransModel
                {
                    Sql = (string)strs[0],
                    SqLiteParameters = (SQLiteParameter[])strs[1]
                };
                modelList.Add(model);
            }
            // An empty model list, for example when every element was skipped, still opens a
            // connection and returns 0.
            return ExecWithoutTransaction(modelList);
        }

        /// <summary>
        /// Same pattern as Insert&lt;T&gt;. Elements without a key value, or with nothing to set,
        /// are skipped. The count is of statements run, so an update whose key matches no row still
        /// counts as one.
        /// </summary>
        public int Update<T>(List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return 0;
            }
            var modelList = new List<TransModel>();
            foreach (var t in list)
            {
                var strs = GenerateUpdateSql(t);
                if (strs == null) continue;
                var model = new TransModel
                {
                    Sql = (string)strs[0],
                    SqLiteParameters = (SQLiteParameter[])strs[1]
                };
                modelList.Add(model);
            }
            return ExecWithoutTransaction(modelList);
        }

        /// <summary>
        /// Updates one entity and returns rows affected. It returns 0 when no row has that key,
        /// when no SQL could be built, or on a logged SQLite error. A List&lt;&gt; is routed to
        /// Update&lt;T&gt; the same way Insert does.
        /// </summary>
        public int Update(object obj)
        {
            if (obj == null) { return 0; }
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var objs = (System.Collections.IEnumerable)obj; //实例转为IEnumerable
                var objList = objs.Cast<object>().ToList();
                return Update(objList);
            }
            else
            {
                var strs = GenerateUpdateSql(obj);
                if (strs == null) return 0;
                return ExecuteNonQuery((string)strs[0], (SQLiteParameter[])strs[1]);
            }
        }

        /// <summary>
        /// Deletes each element by its primary-key values. Elements with no key property or a null
        /// key value are skipped. The result counts statements run.
        /// </summary>
        public int Delete<T>(List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return 0;
            }
            var modelList = new List<TransModel>();
            foreach (var t in list)
            {
                var strs = GenerateDeleteSql(t);
                if (strs == null) continue;
                var model = new TransModel
                {
                    Sql = (string)strs[0],
                    SqLiteParameters = (SQLiteParameter[])strs[1]
                };
                modelList.Add(model);
            }
            return ExecWithoutTransaction(modelList);
        }

        /// <summary>
        /// For one entity, returns rows actually deleted, so 0 also covers a key that matched
        /// nothing or could not be read.
        /// </summary>
        public int Delete(object obj)
        {
            if (obj == null) { return 0; }
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var objs = (System.Collections.IEnumerable)obj; //实例转为IEnumerable
                var objList = objs.Cast<object>().ToList();
                return Delete(objList);
            }
            else
            {
                var strs = GenerateDeleteSql(obj);
                if (strs == null) return 0;
                return ExecuteNonQuery((string)strs[0], (SQLiteParameter[])strs[1]);
            }
        }



        /// <summary>
        /// Upserts one entity: DoInsertOrUpdate looks for an existing row by primary key, then
        /// issues an update or an insert, and this method returns that statement's rows affected.
        /// Lists go to the generic overload through the same List&lt;object&gt; copy used by
        /// Insert.
        /// </summary>
        public int InsertOrUpdate(object obj)
        {
            if (obj == null) { return 0; }
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {

                var objs = (System.Collections.IEnumerable)obj; //实例转为IEnumerable
                var objList = objs.Cast<object>().ToList();
                return InsertOrUpdate(objList);

            }
            else
            {
                // This connection only hosts the command handed to DoInsertOrUpdate. The existence
                // check and the final write each open their own connection through ExecuteScalar
                // and ExecuteNonQuery.
                using (var con = new SQLiteConnection(_conStr))
                {
                    try
                    {
                        con.Open();
                        using (var cmd = new SQLiteCommand(con))
                        {
                            return DoInsertOrUpdate(obj, cmd);
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }

                    // Reached only when opening the connection or creating the command throws a
                    // SQLite error; a successful path returns from inside the try.
                    return 0;
                }
            }

        }

        /// <summary>
        /// Upserts each element in turn. num counts elements processed, not rows written:
        /// DoInsertOrUpdate's inner calls already catch and log SQLite errors, so an element whose
        /// write failed still increments it.
        /// </summary>
        public int InsertOrUpdate<T>(List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return 0;
            }
            var num = 0;
            using (var con = new SQLiteConnection(_conStr))
            {
                try
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(con))
                    {
                        foreach (var t in list)
                        {
                            try
                            {
                                // Each element gets its own existence check and write, so elements
                                // with the same key in one list become an insert followed by
                                // updates.
                                DoInsertOrUpdate(t, cmd);
                                num++;
                            }
                            catch (SQLiteException ex)
                            {
                                App.log.Error(ex.Message);
                                App.log.Error(ex.StackTrace);
                            }

                        }
                    }
                }
                catch (SQLiteException ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
            }
            return num;
        }


        /// <summary>
        /// Runs a select and maps each row to a new T. Only properties with a ByTable attribute and
        /// a non-empty Column are filled, matched by column name, so the query must return or alias
        /// columns under those names. If a SQLite error occurs, it is logged and the rows read so
        /// far are returned.
        /// </summary>
        public List<T> Query<T>(string cmdText, params SQLiteParameter[] parameters)
        {
            var type = typeof(T);
            var propertyInfos = type.GetProperties();
            var byTables = new List<ByTable>();
            var infos = new List<PropertyInfo>();
            var users = new List<T>();
            // The two lists are built once per call and kept index-aligned: byTables[i] describes
            // the property infos[i].
            foreach (var info in propertyInfos)
            {
                var obj = info.GetCustomAttributes(false);
                if (obj.Length <= 0) continue;
                var t = FindByTable(obj);
                // A Column of empty text marks a property that Query does not fill.
                if (t == null || t.Column == "") continue;
                byTables.Add(t);
                infos.Add(info);
            }
            using (var con = new SQLiteConnection(_conStr))
            {
                try
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(con))
                    {
                        cmd.CommandText = cmdText;
                        // With no arguments, the params array is empty and no parameters are
                        // added.
                        cmd.Parameters.AddRange(parameters);
                        // CloseConnection closes the connection when the reader is disposed; the
                        // outer using disposes it again afterwards.
                        using (var dr = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                        {
                            while (dr.Read())
                            {
                                // Activator.CreateInstance<T> requires T to have a public
                                // parameterless constructor.
                                var user = Activator.CreateInstance<T>();
                                // GetValues returns the current row as a name-keyed collection of
                                // strings, so every value arrives as text and is converted below
                                // according to the property's declared type.
                                var nvc = dr.GetValues();
                                for (var i = 0; i < byTables.Count; i++)
                                {
                                    try
                                    {
                                        // A name missing from the result set yields null, and the
                                        // property keeps its default value.
                                        var v = nvc[byTables[i].Column];
                                        if (v == null) continue;
                                        object o = null;
                                        // String properties take the text as is, even when empty.
                                        // Other types skip blank text, so they keep their default.
                                        if (infos[i].PropertyType.ToString() == "System.String")
                                        {
                                            o = Convert.ToString(v);
                                        }
                                        else
                                        {
                                            if (string.IsNullOrWhiteSpace(v))
                                            {
                                                continue;
                                            }
                                            // Types are matched by full name, so nullable
                                            // properties need the Nullable`1[...] spelling. For
                                            // example, a long? property gives
                                            // "System.Nullable`1[System.Int64]", and the text "42"
                                            // becomes 42L. For any type not listed, o stays null.
                                            switch (infos[i].PropertyType.ToString())
                                            {
                                                case "System.Int64":
                                                case "System.Nullable`1[System.Int64]":
                                                    o = Convert.ToInt64(v);
                                                    break;
                                                case "System.Int32":
                                                case "System.Nullable`1[System.Int32]":
                                                    o = Convert.ToInt32(v);
                                                    break;
                                                case "System.Int16":
                                                case "System.Nullable`1[System.Int16]":
                                                    o = Convert.ToInt16(v);
                                                    break;
                                                case "System.Byte":
                                                case "System.Nullable`1[System.Byte]":
                                                    o = Convert.ToByte(v);
                                                    break;
                                                case "System.Double":
                                                case "System.Nullable`1[System.Double]":
                                                    o = Convert.ToDouble(v);
                                                    break;
                                                case "System.Decimal":
                                                case "System.Nullable`1[System.Decimal]":
                                                    o = Convert.ToDecimal(v);
                                                    break;
                                                case "System.String":
                                                    o = Convert.ToString(v);
                                                    break;
                                                // Convert.ToDateTime parses text using the current
                                                // culture; the "yyyy-MM-dd HH:mm:ss" form written by
                                                // the Generate*Sql methods reads back through it.
                                                case "System.DateTime":
                                                case "System.Nullable`1[System.DateTime]":
                                                    o = Convert.ToDateTime(v);
                                                    break;
                                                // Convert.ToBoolean on a string accepts only the
                                                // words true or false, in any case. Numeric text
                                                // such as "1" throws, is logged by the catch below,
                                                // and leaves the property unset.
                                                case "System.Boolean":
                                                case "System.Nullable`1[System.Boolean]":
                                                    o = Convert.ToBoolean(v);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        // SetValue runs only after a conversion was attempted; a
                                        // failed Convert call jumps to the catch before reaching
                                        // this line.
                                        infos[i].SetValue(user, o);
                                    }
                                    catch (Exception ex)
                                    {
                                        App.log.Error(ex.Message);
                                        App.log.Error(ex.StackTrace);
                                    }
                                }
                                // The row is added even when every property on it failed to
                                // convert.
                                users.Add(user);
                            }
                        }
                    }
                }
                catch (SQLiteException ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
                // Returned on both success and a logged failure, so callers always get a list.
                return users;
            }
        }

        /// <summary>
        /// Returns rows affected by the statement, or 0 after logging a SQLite error. A null
        /// parameter array is accepted. Exceptions other than SQLiteException propagate to the
        /// caller.
        /// </summary>
        public int ExecuteNonQuery(string cmdText, params SQLiteParameter[] parameters)
        {
            using (var con = new SQLiteConnection(_conStr))
            {
                try
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(con))
                    {
                        cmd.CommandText = cmdText;
                        if (parameters != null)
                            cmd.Parameters.AddRange(parameters);

                        return cmd.ExecuteNonQuery();
                    }
                }
                catch (SQLiteException ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }


                // Reached only through the catch, so 0 here and 0 rows affected look the same to
                // callers.
                return 0;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null after logging a SQLite error.
        /// CheckIfExist uses it to count rows matching a key.
        /// </summary>
        public object ExecuteScalar(string cmdText, params SQLiteParameter[] parameters)
        {
            using (var con = new SQLiteConnection(_conStr))
            {
                try
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(con))
                    {
                        cmd.CommandText = cmdText;
                        cmd.Parameters.AddRange(parameters);
                        return cmd.ExecuteScalar();
                    }
                }
                catch (SQLiteException ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }


                return null;
            }
        }

        /// <summary>
        /// Runs each model on one connection with one reused command. Each statement commits on its
        /// own, so earlier statements stay applied when a later one fails. The return counts
        /// statements that did not throw, regardless of rows affected.
        /// </summary>
        private int ExecWithoutTransaction(List<TransModel> models)
        {
            var num = 0;
            using (var con = new SQLiteConnection(_conStr))
            {
                try
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(con))
                    {
                        foreach (var model in models)
                        {
                            try
                            {
                                cmd.CommandText = model.Sql;
                                // The command is reused, and every model numbers its parameters
                                // from @p0. Without clearing, the previous statement's parameters
                                // would stay bound alongside the new ones under the same names.
                                cmd.Parameters.Clear();
                                if (model.SqLiteParameters != null) cmd.Parameters.AddRange(model.SqLiteParameters);
                                cmd.ExecuteNonQuery();
                                num++;
                            }
                            catch (SQLiteException ex)
                            {
                                App.log.Error(ex.Message);
                                App.log.Error(ex.StackTrace);
                            }
                        }
                    }
                }
                catch (SQLiteException ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
            }
            return num;
        }


        private object[] GenerateInsertSql(object obj)
        {
            var sqlFront = "";
            var sqlBehind = "";
            var type = obj.GetType();
            // The class-level ByTable supplies the table name; the entity's class must carry one
            // for this lookup to return an attribute.
            var tableName = FindByTable(type.GetCustomAttributes(false)).Table;
            var pi = type.GetProperties();
            // i numbers the placeholders and advances only when a column is added, so the @p
            // indices stay contiguous and follow the parameter list order.
            var i = 0;
            var sqls = new List<SQLiteParameter>();
            foreach (var p in pi)
            {
                var attr = p.GetCustomAttributes(false);
                if (attr.Length <= 0) continue;
                var byTable = FindByTable(attr);
                if (byTable == null || byTable.IgnoreAdd) continue;
                var v = p.GetValue(obj, null);
                if (v == null) continue;
                sqlFront += byTable.Column + ",";
                if (v is DateTime)
                {
                    sqlBehind += "@p" + i + ",";
                    // DateTime values are written as "yyyy-MM-dd HH:mm:ss" text, which drops
                    // fractional seconds and the DateTime's Kind.
                    sqls.Add(new SQLiteParameter("@p" + i, ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss")));
                    i++;
                }
                else
                {
                    sqlBehind += "@p" + i + ",";
                    sqls.Add(new SQLiteParameter("@p" + i, v));
                    i++;
                }
            }
            // Columns and placeholders are appended together, so a non-empty column list
            // guarantees both lists have at least one entry before their trailing commas are cut.
            if (sqlFront.Length <= 0) return null;
            sqlFront = sqlFront.Substring(0, sqlFront.Length - 1);
            sqlBehind = sqlBehind.Substring(0, sqlBehind.Length - 1);
            return new object[] { $"insert into {tableName}({sqlFront}) values({sqlBehind})", sqls.ToArray() };
        }

        private object[] GenerateUpdateSql(object obj)
        {
            var type = obj.GetType();
            var tableName = FindByTable(type.GetCustomAttributes(false)).Table;
            var pi = type.GetProperties();
            var whereSql = "";
            var updateSql = "";
            var i = 0;
            var sqls = new List<SQLiteParameter>();
            foreach (var p in pi)
            {
                var attr = p.GetCustomAttributes(false);
                if (attr.Length <= 0) continue;
                var byTable = FindByTable(attr);
                // IgnoreUpdate is tested before PrimaryKey, so a key property marked IgnoreUpdate
                // also drops out of the where clause.
                if (byTable == null || byTable.IgnoreUpdate) continue;
                var v = p.GetValue(obj, null);
                if (byTable.PrimaryKey)
                {
                    if (v == null)
                    {
                        return null;
                    }
                    //where
                    whereSql += byTable.Column + "=@p" + i + " and ";
                    // Key and set parameters share one counter, so placeholder numbers follow
                    // property declaration order across both clauses.
                    sqls.Add(new SQLiteParameter("@p" + i, v));
                    i++;
                }
                else
                {
                    if (v == null) continue;
                    if (v is DateTime)
                    {
                        updateSql += byTable.Column + "=@p" + i + ",";
                        sqls.Add(new SQLiteParameter("@p" + i, ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss")));
                        i++;
                    }
                    else
                    {
                        updateSql += byTable.Column + "=@p" + i + ",";
                        sqls.Add(new SQLiteParameter("@p" + i, v));
                        i++;
                    }
                }
            }
            // Both parts must be non-empty: without a key the row cannot be targeted, and without
            // a set list there is no valid statement.
            if (updateSql.Length <= 0 || whereSql.Length <= 0) return null;
            updateSql = updateSql.Substring(0, updateSql.Length - 1);
            // Cuts the trailing " and ", which is five characters long.
            whereSql = whereSql.Substring(0, whereSql.Length - 5);
            return new object[] { $"update {tableName} set {updateSql} where {whereSql}", sqls.ToArray() };
        }

        /// <summary>
        /// Builds a delete whose where clause matches every primary-key property. It returns null
        /// when any key value is null or the type has no key property, so it never produces a
        /// delete without a where clause.
        /// </summary>
        private object[] GenerateDeleteSql(object obj)
        {
            var type = obj.GetType();
            var tableName = FindByTable(type.GetCustomAttributes(false)).Table;
            var pi = type.GetProperties();
            var whereSql = "";
            var sqls = new List<SQLiteParameter>();
            var i = 0;
            foreach (var p in pi)
            {
                var attr = p.GetCustomAttributes(false);
                if (attr.Length <= 0) continue;
                var byTable = FindByTable(attr);
                if (byTable == null || !byTable.PrimaryKey) continue;
                var v = p.GetValue(obj, null);
                if (v == null)
                {
                    return null;
                }
                //where
                whereSql += byTable.Column + "=@p" + i + " and ";
                sqls.Add(new SQLiteParameter("@p" + i, v));
                i++;

            }

            if (whereSql.Length > 0 && whereSql.Length > 0)
            {
                // Cuts the final " and " separator, as in GenerateUpdateSql.
                whereSql = whereSql.Substring(0, whereSql.Length - 5);

                return new object[] { $"delete from {tableName} where {whereSql}", sqls.ToArray() };
            }

            return null;
        }

        /// <summary>
        /// Counts rows that match the entity's primary-key values. It returns false when the type
        /// has no key property or a key value is null. The cmd argument only receives the query
        /// text; the count itself runs through ExecuteScalar on a separate connection.
        /// </summary>
        private bool CheckIfExist(object obj, SQLiteCommand cmd)
        {
            var type = obj.GetType();
            var tableName = FindByTable(type.GetCustomAttributes(false)).Table;
            var pi = type.GetProperties();
            var whereSql = "";
            var sqls = new List<SQLiteParameter>();
            var i = 0;
            foreach (var p in pi)
            {
                var attr = p.GetCustomAttributes(false);
                if (attr.Length <= 0) continue;
                var byTable = FindByTable(attr);
                if (byTable == null || !byTable.PrimaryKey) continue;
                var v = p.GetValue(obj, null);
                if (v == null || v == (object)"")
                {
                    return false;
                }
                //where
                whereSql += byTable.Column + "=@p" + i + " and ";
                sqls.Add(new SQLiteParameter("@p" + i, v));
                i++;
            }
            if (whereSql.Length > 0)
            {
                whereSql = whereSql.Substring(0, whereSql.Length - 5);
                cmd.CommandText = $"select count(1) from {tableName} where {whereSql}";
                var obj1 = ExecuteScalar($"select count(1) from {tableName} where {whereSql}", sqls.ToArray());
                // System.Data.SQLite returns count(1) as a 64-bit integer, hence the cast to long.
                // A null result from a logged error counts as no row, so the caller goes on to
                // insert.
                var count = obj1 != null ? (long)obj1 : 0;
                return count > 0;
            }
            return false;
        }

        /// <summary>
        /// The existence check decides between update and insert. The check and the write are
        /// separate statements with no transaction between them. Returns rows affected, or 0 when
        /// no SQL could be built.
        /// </summary>
        private int DoInsertOrUpdate(object obj, SQLiteCommand cmd)
        {
            object[] arr = null;
            if (CheckIfExist(obj, cmd))
            {
                // An existing row whose entity has no non-null, non-key value yields null here,
                // and the method returns 0 without writing.
                arr = GenerateUpdateSql(obj);
            }
            else
            {
                arr = GenerateInsertSql(obj);
            }
            if (arr == null)
            {
                return 0;
            }
            return ExecuteNonQuery((string)arr[0], (SQLiteParameter[])arr[1]);
        }

        /// <summary>
        /// Returns the first ByTable in an attribute array, from either a class or a property,
        /// ignoring other attributes. Returns null when the array is null, empty or has no ByTable.
        /// </summary>
        private ByTable FindByTable(object[] attr)
        {
            if (attr == null || attr.Length <= 0) return null;

            foreach (var o in attr)
            {
                if (o is ByTable)
                {
                    return o as ByTable;
                }
            }
            return null;
        }
      
    }

}
