using System;
using NordeTec.common.annotation;

namespace NordeTec.common.model
{
    /// <summary>
    /// 单据基类：单据类型、备注、创建和作废信息
    /// </summary>
    public class OrderBaseModel : NotifyPropertyChangedModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        [ByTable(Column = "document_type")]
        public string DocumentType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [ByTable(Column = "description")]
        public string Description { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ByTable(Column = "created_time")]
        public DateTime? CreatedTime { get; set; }

        /// <summary>
        /// 创建时间戳
        /// </summary>
        [ByTable(Column = "created_timestamp")]
        public long? CreatedTimestamp { get; set; }

        /// <summary>
        /// 创建人（员工 id）
        /// </summary>
        [ByTable(Column = "created_user")]
        public string CreatedUser { get; set; }

        // 以下为作废信息，只提交给后台，不保存在本地
        /// <summary>
        /// 作废时间
        /// </summary>
        public DateTime? RejectedTime { get; set; }

        /// <summary>
        /// 作废人（员工 id）
        /// </summary>
        public string RejectedUser { get; set; }

        /// <summary>
        /// 作废原因
        /// </summary>
        public string RejectedDescription { get; set; }
    }
}
