using System;

namespace NordeTec.common.annotation
{
    /// <summary>
    /// 数据库表
    /// </summary>
    class ByTable : Attribute
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string Table = "";
        /// <summary>
        /// 对应表的列
        /// </summary>
        public string Column = "";
        /// <summary>
        /// 是否为主键
        /// </summary>
        public bool PrimaryKey = false;
        /// <summary>
        /// 新增的时候是否忽略此属性
        /// </summary>
        public bool IgnoreAdd = false;
        /// <summary>
        /// 修改的时候是否忽略此属性
        /// </summary>
        public bool IgnoreUpdate = false;
    }

    /// <summary>
    /// Marker attribute with no members; it only has meaning to code that checks for it.
    /// </summary>
    class IgnoreCopy : System.Attribute
    {
    }
}
