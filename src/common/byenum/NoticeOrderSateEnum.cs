namespace NordeTec.common.byenum
{
    /// <summary>
    /// 通知单状态 (t_notice_order.state)：2 待确认 (同步只为待确认的单刷新首页，清理时只留下它们)
    /// </summary>
    public enum NoticeOrderSateEnum : byte
    {
        WAIT_COMFORM = 2
    }
}
