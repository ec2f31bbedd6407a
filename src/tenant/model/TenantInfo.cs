/*
 * Maps a tenant's account record onto t_tenant_info through ByTable attributes, keyed by TenantId.
 * The last four properties carry no ByTable attribute, so they have no column of their own and
 * exist only on the object.
 */
using NordeTec.common.annotation;

namespace NordeTec.tenant.model
{
    /// <summary>
    /// 租户信息 (t_tenant_info)
    /// </summary>
    [ByTable(Table = "t_tenant_info")]
    public class TenantInfo
    {
        /// <summary>
        /// Nullable primary key, so code that reads it must handle the null case before use.
        /// </summary>
        [ByTable(Column = "tenant_id", PrimaryKey = true)]
        public long? TenantId { get; set; }
        [ByTable(Column = "username")]
        public string Username { get; set; }
        [ByTable(Column = "tenant_name")]
        public string TenantName { get; set; }
        [ByTable(Column = "mobile_phone")]
        public string MobilePhone { get; set; }
        [ByTable(Column = "tel_phone")]
        public string TelPhone { get; set; }
        [ByTable(Column = "first_address")]
        public string FirstAddress { get; set; }
        [ByTable(Column = "second_address")]
        public string SecondAddress { get; set; }
        [ByTable(Column = "third_address")]
        public string ThirdAddress { get; set; }
        [ByTable(Column = "fourth_address")]
        public string FourthAddress { get; set; }
        [ByTable(Column = "address")]
        public string Address { get; set; }
        [ByTable(Column = "industry")]
        public string Industry { get; set; }
        /// <summary>
        /// The column names for the three code links drop the Url suffix of the property names; the
        /// Column value, not the property name, decides the mapped column.
        /// </summary>
        [ByTable(Column = "personal_alipay_code_link")]
        public string PersonalAlipayCodeLinkUrl { get; set; }
        [ByTable(Column = "personal_wechat_code_link")]
        public string PersonalWechatCodeLinkUrl { get; set; }
        [ByTable(Column = "personal_ylk_code_link")]
        public string PersonalYlkCodeLinkUrl { get; set; }
        /// <summary>
        /// Stored as a nullable byte, so null and 0 are distinct states to any code that reads it.
        /// </summary>
        [ByTable(Column = "wm_link_code")]
        public byte? WmLinkCode { get; set; }
        [ByTable(Column = "open_id")]
        public string OpenId { get; set; }
        [ByTable(Column = "wxacode_url")]
        public string WxacodeUrl { get; set; }
        [ByTable(Column = "supplier_wxacode_url")]
        public string SupplierWxacodeUrl { get; set; }

        // 以下只在注册时提交，不保存在本地
        public string Password { get; set; }
        public string Device { get; set; }
        public byte? Rt { get; set; }
        public string Referrer { get; set; }
    }
}
