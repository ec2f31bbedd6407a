using System;
using System.IO;
using System.Threading;
using NordeTec.common;
using NordeTec.common.cache;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NordeTec.Tests
{
    /// <summary>
    /// Gives each test a new database file beside the test binaries, as the program's first start does.
    /// </summary>
    public static class TestDatabase
    {
        public static readonly string Path = AppDomain.CurrentDomain.BaseDirectory + "RenreTec.db";

        public static void Fresh()
        {
            // Init writes its version row on a background task; wait for it so that it cannot
            // land in the next test's file.
            File.Delete(Path);
            ParamCacheUtils.Clear();
            TenantInfoCache.TenantInfo = null;
            TenantInfoCache.Employee = null;
            SqliteHelper.Instance.Init();
            for (var i = 0; i < 100 && SqliteHelper.Instance.ExecuteScalar("select value from t_system_param where key = 'inner_version'") == null; i++)
            {
                Thread.Sleep(20);
            }
        }
    }
}
