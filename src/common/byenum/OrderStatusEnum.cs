namespace NordeTec.common.byenum
{
    /// <summary>
    /// 处理通知单时发给后台的状态：1 确认 0 拒绝 (同 OrderStateEnum 的成交、拒绝)
    /// </summary>
    public enum OrderStatusEnum : byte
    {
        REJECT = 0,
        YES = 1
    }
}
