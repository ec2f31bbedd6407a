/*
 * Entity for a product template row, with each property tied to a column through its ByTable
 * attribute, plus an in-memory keyword filter. ProductPackageName is flagged IgnoreAdd and
 * IgnoreUpdate on its attribute, so it is read alongside the row but not written back. ImageUrl
 * and DelFlag carry no column attribute. Like decides whether a template matches a search key by
 * testing the name and the pinyin text, ignoring case.
 */
using NordeTec.common.annotation;
using NordeTec.common.model;

namespace NordeTec.product.model
{
    /// <summary>
    /// 商品模板
    /// </summary>
    [ByTable(Table = "t_product_template")]
    public class ProductTemplate : EnableEntityBaseModel
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        [ByTable(Column = "px")]
        public int? Px { get; set; }
        [ByTable(Column = "supplier_id")]
        public string SupplierId { get; set; }
        [ByTable(Column = "product_code")]
        public string ProductCode { get; set; }
        [ByTable(Column = "product_name")]
        public string ProductName { get; set; }
        [ByTable(Column = "product_package_id")]
        public string ProductPackageId { get; set; }
        [ByTable(Column = "first_address")]
        public string FirstAddress { get; set; }
        [ByTable(Column = "second_address")]
        public string SecondAddress { get; set; }
        [ByTable(Column = "produce_address")]
        public string ProduceAddress { get; set; }
        [ByTable(Column = "product_spec")]
        public string ProductSpec { get; set; }
        [ByTable(Column = "product_model")]
        public string ProductModel { get; set; }
        [ByTable(Column = "shelf_life")]
        public string ShelfLife { get; set; }
        [ByTable(Column = "pinyin")]
        public string Pinyin { get; set; }
        [ByTable(Column = "image_name")]
        public string ImageName { get; set; }
        /// <summary>
        /// 供货方式：1 称重 2 按件
        /// </summary>
        [ByTable(Column = "supply_mode")]
        public int? SupplyMode { get; set; }

        /// <summary>
        /// 包装名称（关联 t_product_package 查询）
        /// </summary>
        [ByTable(Column = "product_package_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductPackageName { get; set; }

        /// <summary>
        /// 商品图片地址，同步时下载到 Resources/images/
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// 1 表示服务端已删除
        /// </summary>
        public byte? DelFlag { get; set; }

        /// <summary>
        /// 按关键词查询商品名称，或者拼音
        /// </summary>
        public bool Like(string key)
        {
            // A null, empty or whitespace key matches every template, so a filter with no key
            // keeps the whole list.
            if (string.IsNullOrWhiteSpace(key)) return true;
            // Both the key and the field are lowercased with the current culture before a
            // substring test. && binds tighter than ||, so this is a name check or a pinyin check.
            // For example, key "Ap" matches ProductName "apple", and a null name still lets a
            // pinyin match succeed.
            if (ProductName != null && ProductName.ToLower().Contains(key.ToLower())
                || (Pinyin != null && Pinyin.ToLower().Contains(key.ToLower())))
                return true;
            // Neither field contains the key, or both fields are null.
            return false;
        }
    }
}
