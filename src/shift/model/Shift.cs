/*
 * Maps one shift record onto the local t_shift table through column attributes, so it can be
 * inserted and later uploaded.
 */
using System;
using NordeTec.common.annotation;

namespace NordeTec.shift.model
{
    /// <summary>
    /// 交班记录：一个员工从登录到交班（退出）的在岗时间
    /// </summary>
    [ByTable(Table = "t_shift")]
    public class Shift
    {
        /// <summary>
        /// Filled by ShiftService.MakeShift with a GUID in "N" format, 32 hex digits.
        /// </summary>
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        /// <summary>
        /// 上班时间（登录时间）
        /// </summary>
        [ByTable(Column = "on_duty_time")]
        public DateTime? OnDutyTime { get; set; }
        /// <summary>
        /// 下班时间
        /// </summary>
        [ByTable(Column = "off_duty_time")]
        public DateTime? OffDutyTime { get; set; }
        /// <summary>
        /// 员工 id
        /// </summary>
        [ByTable(Column = "created_user")]
        public string CreatedUser { get; set; }
    }
}
