using NordeTec.common.annotation;

namespace NordeTec.common.model
{
    /// <summary>
    /// 带启用标志和备注的实体基类
    /// </summary>
    public class EnableEntityBaseModel : NotifyPropertyChangedModel
    {
        /// <summary>
        /// 是否启用：1 启用
        /// </summary>
        [ByTable(Column = "enable_flag")]
        public byte? EnableFlag { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [ByTable(Column = "description")]
        public string Description { get; set; }

        /// <summary>
        /// MQTT 推送的操作类型：1 新增 2 修改 3 删除
        /// </summary>
        public int? MqttOptType { get; set; }
    }
}
