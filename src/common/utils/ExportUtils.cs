/*
 * Keeps the export folder under the application base directory and deletes old files from it.
 */
using System;
using System.IO;

namespace NordeTec.common.utils
{
    public static class ExportUtils
    {
        /// <summary>
        /// 导出文件的目录 (程序目录下 export)
        /// </summary>
        public static readonly string ExportDirectory = AppDomain.CurrentDomain.BaseDirectory + "export";

        /// <summary>
        /// 删除登录时间 30 天以前的导出文件
        /// </summary>
        public static void RemoveExpired(DateTime loginTime)
        {
            if (!Directory.Exists(ExportDirectory)) return;
            foreach (var file in Directory.GetFiles(ExportDirectory))
            {
                // The cutoff counts from loginTime, not the current clock: a file last written
                // before loginTime minus 30 days is deleted. Subfolders are not visited.
                if (File.GetLastWriteTime(file) < loginTime.AddDays(-30))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
