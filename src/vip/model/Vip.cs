/*
 * Maps one customer row of t_vip through ByTable attributes, keyed by the string Id. Balances,
 * credit limits, purchase totals and timestamps are all nullable, so absent values stay null
 * rather than zero. The class derives from NotifyPropertyChangedModel, but every property here is
 * an auto-property, so setting one raises no change notice and a bound view will not refresh from
 * these setters. DelFlag and MqttOptType have no column mapping.
 */
using System;
using NordeTec.common.annotation;
using NordeTec.common.model;

namespace NordeTec.vip.model
{
    /// <summary>
    /// 客户 (t_vip)
    /// </summary>
    [ByTable(Table = "t_vip")]
    public class Vip : NotifyPropertyChangedModel
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        [ByTable(Column = "px")]
        public int? Px { get; set; }
        /// <summary>
        /// VipOrderWindow leaves the customer whose VipCode is "0000" out of its selection list.
        /// </summary>
        [ByTable(Column = "vip_code")]
        public string VipCode { get; set; }
        [ByTable(Column = "vip_name")]
        public string VipName { get; set; }
        [ByTable(Column = "pinyin")]
        public string Pinyin { get; set; }
        [ByTable(Column = "mobile_phone")]
        public string MobilePhone { get; set; }
        /// <summary>
        /// VipOrderWindow writes a refunded balance back by updating a Vip that carries only Id and
        /// AccountBalance.
        /// </summary>
        [ByTable(Column = "account_balance")]
        public decimal? AccountBalance { get; set; }
        [ByTable(Column = "tag")]
        public string Tag { get; set; }
        [ByTable(Column = "wechat")]
        public string Wechat { get; set; }
        [ByTable(Column = "qq")]
        public string Qq { get; set; }
        [ByTable(Column = "address")]
        public string Address { get; set; }
        [ByTable(Column = "email")]
        public string Email { get; set; }
        [ByTable(Column = "telephone")]
        public string Telephone { get; set; }
        /// <summary>
        /// AllowCredit, DidBalanceClear and EnableFlag are nullable bytes, so readers must treat
        /// null separately from any stored value.
        /// </summary>
        [ByTable(Column = "allow_credit")]
        public byte? AllowCredit { get; set; }
        [ByTable(Column = "max_credit")]
        public decimal? MaxCredit { get; set; }
        [ByTable(Column = "last_credit_time")]
        public DateTime? LastCreditTime { get; set; }
        [ByTable(Column = "last_bought_time")]
        public DateTime? LastBoughtTime { get; set; }
        [ByTable(Column = "last_balance_time")]
        public DateTime? LastBalanceTime { get; set; }
        [ByTable(Column = "last_balance_clear_time")]
        public DateTime? LastBalanceClearTime { get; set; }
        [ByTable(Column = "total_bought_money")]
        public decimal? TotalBoughtMoney { get; set; }
        [ByTable(Column = "total_bought_times")]
        public int? TotalBoughtTimes { get; set; }
        [ByTable(Column = "did_balance_clear")]
        public byte? DidBalanceClear { get; set; }
        [ByTable(Column = "enable_flag")]
        public byte? EnableFlag { get; set; }
        [ByTable(Column = "description")]
        public string Description { get; set; }

        /// <summary>
        /// 1 表示服务端已删除
        /// </summary>
        public byte? DelFlag { get; set; }
        /// <summary>
        /// MQTT 推送的操作类型：1 新增 2 修改 3 删除
        /// </summary>
        public int? MqttOptType { get; set; }
    }
}
