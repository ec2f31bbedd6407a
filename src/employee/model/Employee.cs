/*
 * Maps an employee row of the local t_employee table through ByTable attributes, with id as the
 * primary key. DelFlag and MqttOptType have no ByTable attribute, so no column is named for them.
 * They hold the deletion mark and the push operation type.
 */
using NordeTec.common.annotation;

namespace NordeTec.employee.model
{
    /// <summary>
    /// 员工 (t_employee)
    /// </summary>
    [ByTable(Table = "t_employee")]
    public class Employee
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        [ByTable(Column = "employee_code")]
        public string EmployeeCode { get; set; }
        [ByTable(Column = "employee_name")]
        public string EmployeeName { get; set; }
        [ByTable(Column = "password")]
        public string Password { get; set; }
        [ByTable(Column = "mobile_phone")]
        public string MobilePhone { get; set; }
        [ByTable(Column = "permission")]
        public string Permission { get; set; }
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
