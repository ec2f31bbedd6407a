using System.Collections.Generic;

namespace NordeTec.result
{
    /// <summary>
    /// 后台接口的统一返回：Code 为 "1" 表示成功
    /// </summary>
    public class Result<T>
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }

        /// <summary>
        /// 服务器时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string SysTime { get; set; }

        public Dictionary<string, object> Others { get; set; }

        /// <summary>
        /// 列表查询的合计值
        /// </summary>
        public Dictionary<string, object> Statistics { get; set; }

        /// <summary>
        /// 列表查询的总条数 (分页用)
        /// </summary>
        public long Total { get; set; }
    }
}
