/*
 * Entity for a product package row, with id as the primary key and a package name column. DelFlag
 * carries no ByTable attribute, and a value of 1 marks the package as deleted on the server.
 */
using NordeTec.common.annotation;
using NordeTec.common.model;

namespace NordeTec.product.model
{
    /// <summary>
    /// 商品包装
    /// </summary>
    [ByTable(Table = "t_product_package")]
    public class ProductPackage : EnableEntityBaseModel
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        [ByTable(Column = "product_package_name")]
        public string ProductPackageName { get; set; }

        /// <summary>
        /// 1 表示服务端已删除
        /// </summary>
        public byte? DelFlag { get; set; }
    }
}
