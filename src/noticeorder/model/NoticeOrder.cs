/*
 * Maps a customer notice order to t_notice_order through ByTable attributes, one property per
 * column, with Id as the primary key. The member code, name and phone fields are flagged IgnoreAdd
 * and IgnoreUpdate. ProductList and MqttOptType carry no attribute. NoticeOrderListWindow builds
 * its display rows from these fields.
 */
using System;
using System.Collections.Generic;
using NordeTec.common.annotation;

namespace NordeTec.noticeorder.model
{
    /// <summary>
    /// 通知单（顾客下的订单）
    /// </summary>
    [ByTable(Table = "t_notice_order")]
    public class NoticeOrder
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        [ByTable(Column = "order_code")]
        public string OrderCode { get; set; }
        [ByTable(Column = "vip_id")]
        public string VipId { get; set; }
        [ByTable(Column = "device")]
        public string Device { get; set; }
        [ByTable(Column = "nick_name")]
        public string NickName { get; set; }
        [ByTable(Column = "alias_name")]
        public string AliasName { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [ByTable(Column = "state")]
        public byte? State { get; set; }
        [ByTable(Column = "address")]
        public string Address { get; set; }
        [ByTable(Column = "description")]
        public string Description { get; set; }
        /// <summary>
        /// NoticeOrderListWindow formats a null value as the default DateTime, "0001-01-01
        /// 00:00:00".
        /// </summary>
        [ByTable(Column = "created_time")]
        public DateTime? CreatedTime { get; set; }
        [ByTable(Column = "created_timestamp")]
        public long? CreatedTimestamp { get; set; }
        [ByTable(Column = "created_user")]
        public string CreatedUser { get; set; }

        /// <summary>
        /// 会员编码（关联 t_vip 查询）
        /// </summary>
        [ByTable(Column = "vip_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string VipCode { get; set; }
        /// <summary>
        /// 会员名（关联 t_vip 查询）
        /// </summary>
        [ByTable(Column = "vip_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string VipName { get; set; }
        /// <summary>
        /// 会员手机号（关联 t_vip 查询）
        /// </summary>
        [ByTable(Column = "mobile_phone", IgnoreAdd = true, IgnoreUpdate = true)]
        public string VipMobilePhone { get; set; }

        /// <summary>
        /// 通知单商品列表，保存在 t_notice_order_detail
        /// </summary>
        public List<NoticeOrderDetail> ProductList { get; set; }

        /// <summary>
        /// MQTT 推送的操作类型：1 新增 2 修改 3 删除
        /// </summary>
        public int? MqttOptType { get; set; }
    }
}
