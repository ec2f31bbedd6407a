/*
 * Maps a supplier expense type row of t_supplier_sz_type, with id, code and name columns, and
 * inherits from EnableEntityBaseModel. DelFlag has no column attribute.
 */
using NordeTec.common.annotation;
using NordeTec.common.model;

namespace NordeTec.sz.model {
    /// <summary>
    /// 货主支出类型（结算方式）
    /// </summary>
    [ByTable(Table = "t_supplier_sz_type")]
    public class SupplierSzType : EnableEntityBaseModel {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        [ByTable(Column = "sz_type_code")]
        public string SzTypeCode { get; set; }
        [ByTable(Column = "sz_type_name")]
        public string SzTypeName { get; set; }

        /// <summary>
        /// 1 表示服务端已删除
        /// </summary>
        public byte? DelFlag { get; set; }
    }
}
