/*
 * Builds shift records from the saved login parameters, stores them in SQLite, and uploads and
 * then deletes the stored records. The login_time parameter is the shared state: SaveLastShift
 * clears it after storing, so MakeShift yields null until it is set again.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using NordeTec.common;
using NordeTec.shift.model;
using NordeTec.system.model;

namespace NordeTec.shift.service
{
    /// <summary>
    /// 交班业务类
    /// </summary>
    public static class ShiftService
    {
        /// <summary>
        /// 生成当前班次：上班时间为登录时间（login_time），下班时间为现在，员工为 employee_id。
        /// 没有登录中的班次时返回 null
        /// </summary>
        public static Shift MakeShift()
        {
            string loginTime = SystemParam.Get("login_time");
            string employeeId = SystemParam.Get("employee_id");
            if (string.IsNullOrWhiteSpace(loginTime) || string.IsNullOrWhiteSpace(employeeId))
                return null;

            DateTime onDutyTime;
            // A login time that does not parse yields no shift rather than one with a wrong start;
            // parsing follows the current culture.
            if (!DateTime.TryParse(loginTime, out onDutyTime))
                return null;

            // The off-duty time is taken at the moment of this call.
            return new Shift
            {
                Id = Guid.NewGuid().ToString("N"),
                OnDutyTime = onDutyTime,
                OffDutyTime = DateTime.Now,
                CreatedUser = employeeId
            };
        }

        /// <summary>
        /// 保存上次登录的班次（打开登录窗口时，上一个员工已下班），
        /// 并清空 login_time，同一班次不会再次保存
        /// </summary>
        public static void SaveLastShift()
        {
            Shift shift = MakeShift();
            if (shift == null)
                return;

            // The insert comes before login_time is cleared, so if it throws the parameter stays
            // and the shift can be rebuilt on the next call.
            SqliteHelper.Instance.Insert(shift);
            SystemParam.Set("login_time", "");
        }

        /// <summary>
        /// 把本地所有交班记录上传到后台，成功后删除已上传的记录
        /// </summary>
        public static void UploadShift()
        {
            List<Shift> list = SqliteHelper.Instance.Query<Shift>("SELECT * FROM t_shift");
            if (list == null || list.Count == 0)
                return;

            // A missing or failed response returns early and keeps every record for a later
            // upload.
            var result = ByHttpClient.Post<object>("/tenant/shifts", list, null, true);
            if (result == null || result.Code != "1")
                return;

            // Builds one parameter per record: three records give ",@p0,@p1,@p2", and Substring(1)
            // drops the leading comma.
            string ids = "";
            SQLiteParameter[] paramsList = new SQLiteParameter[list.Count];
            int i = 0;
            foreach (Shift shift in list)
            {
                ids += ",@p" + i;
                paramsList[i] = new SQLiteParameter("@p" + i, shift.Id);
                i++;
            }
            // Only the ids that were uploaded are deleted, so rows added after the query above
            // remain.
            SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_shift WHERE id IN (" + ids.Substring(1) + ")", paramsList);
        }
    }
}
