using System.Data.SQLite;

namespace NordeTec.common
{
    /// <summary>
    /// 一条待执行的 SQL 语句及其参数
    /// </summary>
    public class TransModel
    {
        public string Sql { get; set; }

        public SQLiteParameter[] SqLiteParameters { get; set; }
    }
}
