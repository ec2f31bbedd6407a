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
            // Init and DropAllData write the version row on a background task; the previous test's
            // write must land before its file is deleted, or it would open the path again as an
            // empty file, and this test's write must land before the test runs.
            if (File.Exists(Path)) WaitForVersionRow();
            File.Delete(Path);
            ParamCacheUtils.Clear();
            TenantInfoCache.TenantInfo = null;
            TenantInfoCache.Employee = null;
            SqliteHelper.Instance.Init();
            WaitForVersionRow();
        }

        private static void WaitForVersionRow()
        {
            for (var i = 0; i < 250 && SqliteHelper.Instance.ExecuteScalar("select value from t_system_param where key = 'inner_version'") == null; i++)
            {
                Thread.Sleep(20);
            }
        }
    }
}
