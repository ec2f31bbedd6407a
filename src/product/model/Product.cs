/*
 * Represents one product row of table t_product, combining stored columns, sale and supply
 * figures, and UI state that raises change notifications through OnPropertyChanged. Setting
 * SaleMode, PackagePrice or WeightPrice recomputes the displayed sale price text. SaleMode also
 * refreshes its label, so the derived strings follow the latest of those three values.
 * CopyFromProductTemplate pulls descriptive fields from a template and looks up the package name
 * through ProductService. CopyFrom merges the non-null fields of another Product into this one.
 * Like filters by name or pinyin, and Unit derives a cached measurement unit from SupplyMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeTec.common.annotation;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.product.service;
using NordeTec.tenant.model;
using Newtonsoft.Json;

namespace NordeTec.product.model
{
    /// <summary>
    /// 商品
    /// </summary>
    [ByTable(Table = "t_product")]
    public class Product : EnableEntityBaseModel
    {
        private decimal? _packagePrice;
        private decimal? _weightPrice;
        private decimal? _inventoryCount;
        private decimal? _inventoryWeight;
        private decimal _selectedCount;
        /// <summary>
        /// Backing text for SalePriceAsString; within this class it is filled only by
        /// ResetSalePriceAsString.
        /// </summary>
        private string _salePriceAsString;
        private string _imageName;
        private string _saleModeAsString;
        /// <summary>
        /// Code 1 means sale by weight and 2 means sale by package; any other value, including
        /// null, counts as no sale mode.
        /// </summary>
        private int? _saleMode;
        private decimal _selectedWeight;
        private string _supplyCarNo;

        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }
        [ByTable(Column = "product_template_id")]
        public string ProductTemplateId { get; set; }
        [ByTable(Column = "supplier_id")]
        public string SupplierId { get; set; } = null;
        [ByTable(Column = "supply_batch_id")]
        public string SupplyBatchId { get; set; } = null;
        [ByTable(Column = "supply_batch_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplyBatchCode { get; set; }
        [ByTable(Column = "supply_batch_state", IgnoreAdd = true, IgnoreUpdate = true)]
        public int? SupplyBatchState { get; set; }
        /// <summary>
        /// Uses the same codes as SaleMode, 1 for weight and 2 for package; it drives
        /// IsSupplyByPackage, IsSupplyByWeight and Unit.
        /// </summary>
        [ByTable(Column = "supply_mode")]
        public int? SupplyMode { get; set; }
        public decimal? SupplyPackagePrice { get; set; }
        public decimal? SupplyWeight { get; set; }
        public decimal? SupplyPackageCount { get; set; }
        public decimal? SupplyWeightPrice { get; set; }
        [ByTable(Column = "sale_mode")]
        public int? SaleMode
        {
            get { return _saleMode; }
            set
            {
                // The field is stored first because ResetSalePriceAsString below reads SaleMode to
                // decide which price to show.
                _saleMode = value;
                // Mode 1 gets the weight-price label, mode 2 the per-package label, and anything
                // else an empty label.
                if (_saleMode == 1)
                {
                    SaleModeAsString = "称重价";
                }
                else if (_saleMode == 2)
                {
                    SaleModeAsString = "按件价";
                }
                else
                {
                    SaleModeAsString = "";
                }
                
                ResetSalePriceAsString();
                // IsSaleModeSelected is computed from SaleMode and has no setter of its own, so
                // its change is announced here.
                OnPropertyChanged("IsSaleModeSelected");
            }
        }
        [ByTable(Column = "package_price")]
        public decimal? PackagePrice
        {
            get { return _packagePrice; }
            set
            {
                _packagePrice = value;
                // Each price change recomputes the display text. The reset reads all three inputs,
                // so the final text is the same whatever order SaleMode and the prices are
                // assigned in.
                ResetSalePriceAsString();
            }
        }
        [ByTable(Column = "weight_price")]
        public decimal? WeightPrice
        {
            get { return _weightPrice; }
            set
            {
                _weightPrice = value;
                ResetSalePriceAsString();
            }

        }
        [ByTable(Column = "inventory_count")]
        public decimal? InventoryCount
        {
            get { return _inventoryCount; }
            set
            {
                // An equal value, including null replacing null, returns early, so assigning the
                // same value fires no notification.
                if (_inventoryCount == value) return;
                _inventoryCount = value;
                OnPropertyChanged("InventoryCount");
                // Also raises BeforeCount, so bindings on that name refresh when the stock count
                // changes.
                OnPropertyChanged("BeforeCount");
            }

        }
        [ByTable(Column = "inventory_weight")]
        public decimal? InventoryWeight
        {
            get { return _inventoryWeight; }
            set
            {
                if (_inventoryWeight == value) return;
                _inventoryWeight = value;
                OnPropertyChanged("InventoryWeight");
                // Raises BeforeCount too, so a weight change refreshes the same bindings as a
                // count change.
                OnPropertyChanged("BeforeCount");
            }

        }
        /// <summary>
        /// Newtonsoft skips this property, so selection quantities are not written to or read from
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public decimal SelectedCount
        {
            get { return _selectedCount; }
            set
            {
                if (_selectedCount == value) return;
                _selectedCount = value;
                OnPropertyChanged("SelectedCount");
            }
        }
        [JsonIgnore]
        public decimal SelectedWeight
        {
            get { return _selectedWeight; }
            set
            {
                _selectedWeight = value;
                OnPropertyChanged("SelectedWeight");
            }
        }
        public decimal? SaleCount { get; set; }
        public decimal? SaleWeight { get; set; }
        public decimal? SaleMoney { get; set; }

        
        public decimal? SaleOrderCount { get; set; }
        public decimal? PackageSaleOrderCount { get; set; }

        public decimal? PackageSaleCount { get; set; }
        public decimal? PackageSaleMoney { get; set; }
        public decimal? PrimeMoney { get; set; }
        public decimal? PackagePrimeMoney { get; set; }
        public byte? DidData { get; set; }

        [ByTable(Column = "product_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductCode { get; set; }

        [ByTable(Column = "product_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                OnPropertyChanged("ProductName");
            }
        }

        [ByTable(Column = "pinyin", IgnoreAdd = true, IgnoreUpdate = true)]
        public string Pinyin
        {
            get { return _pinyin; }
            set
            {
                _pinyin = value;
                OnPropertyChanged("Pinyin");
            }
        }
        [JsonIgnore]
        [ByTable(Column = "product_package_id", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductPackageId { get; set; }
        [ByTable(Column = "product_package_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductPackageName
        {
            get { return _productPackageName; }
            set
            {
                _productPackageName = value;
                OnPropertyChanged("ProductPackageName");
            }
        }
        [ByTable(Column = "product_spec", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductSpec { get; set; }
        [ByTable(Column = "produce_address", IgnoreAdd = true, IgnoreUpdate = true)]
        [JsonIgnore]
        public string ProduceAddress
        {
            get { return _produceAddress; }
            set
            {
                _produceAddress = value;
                OnPropertyChanged("ProduceAddress");
            }
        }
        [JsonIgnore]
        [ByTable(Column = "image_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ImageName
        {
            get { return _imageName; }
            set {
                _imageName = value;
                OnPropertyChanged("ImageName");
            }
        }
        public decimal? SupplyMoney { get; set; }

        private string _productName;
        private string _pinyin;

        [IgnoreCopy]
        public string SalePriceAsString
        {
            get { return _salePriceAsString; }
            set
            {
                _salePriceAsString = value; OnPropertyChanged("SalePriceAsString");
                // IsPriceSettled is derived from this text, so its notification is raised together
                // with this one.
                OnPropertyChanged("IsPriceSettled");
            }
        }
        [IgnoreCopy]
        public bool IsSaleModeSelected {
            // GetValueOrDefault maps null to 0, so null and 0 both read as not selected; any other
            // value, such as 3, reads as selected.
            get { if (SaleMode.GetValueOrDefault() == 0) return false; else return true; }
        }
        /// <summary>
        /// Not serialized; the SaleMode setter rebuilds it whenever SaleMode is assigned,
        /// deserialization included.
        /// </summary>
        [JsonIgnore]
        public string SaleModeAsString
        {
            get { return _saleModeAsString; }
            set
            {
                _saleModeAsString = value;
                OnPropertyChanged("SaleModeAsString");
            }
        }

        /// <summary>
        /// 针对生鲜产品，车牌
        /// </summary>
        [ByTable(Column = "car_no", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplyCarNo
        {
            get { return _supplyCarNo; }
            set
            {
                _supplyCarNo = value;
                OnPropertyChanged("SupplyCarNo");
            }
        }

        private bool? _selected;

        #region 业务逻辑

        /// <summary>
        /// 根据销售方式，设置商品销售价的显示
        /// </summary>
        public void ResetSalePriceAsString()
        {
            // Mode 1 shows WeightPrice and mode 2 shows PackagePrice; a null or zero price gives
            // an empty string instead of a zero price. Example: SaleMode 2 with PackagePrice 8
            // gives ￥ followed by the helper's 2-decimal rendering of 8, and PackagePrice 0 gives
            // an empty string.
            if (SaleMode == 1)
            {
                if (WeightPrice.GetValueOrDefault() == 0)
                {
                    SalePriceAsString = string.Empty;
                }
                else SalePriceAsString = "￥" + MathCalculateUtil.RoundAsStringWithDecimalExactly(WeightPrice ?? 0, 2);
            }
            else if (SaleMode == 2)
            {
                if (PackagePrice.GetValueOrDefault() == 0)
                {
                    SalePriceAsString = string.Empty;
                }
                else SalePriceAsString = "￥" + MathCalculateUtil.RoundAsStringWithDecimalExactly(PackagePrice ?? 0, 2);
            }
            else
            {
                SalePriceAsString = string.Empty;
            }
        }

        /// <summary>
        /// 价格是否已设置
        /// </summary>
        public bool IsPriceSettled
        {
            // True only when the reset produced a price text; for example, it is false when
            // SaleMode is null or the chosen price is zero.
            get { return !string.IsNullOrWhiteSpace(SalePriceAsString); }
        }

        [JsonIgnore]
        public bool? Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }


        #endregion 业务逻辑

        #region wpf

        private string _productPackageName;
        private string _produceAddress;
        [JsonIgnore]
        [ByTable(Column = "supplier_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplierName { get; set; }
        #endregion wpf


        #region 业务逻辑

        [IgnoreCopy]
        public bool? IsSupplyByPackage
        {
            // The lifted comparison gives false when SupplyMode is null, so despite the nullable
            // type these properties never return null.
            get { return SupplyMode == 2; }
        }

        [IgnoreCopy]
        public bool? IsSupplyByWeight
        {
            get { return SupplyMode == 1; }
        }

        [IgnoreCopy]
        public bool? IsSaleByPackage
        {
            get { return SaleMode == 2; }
        }

        [IgnoreCopy]
        public bool? IsSaleByWeight
        {
            get { return SaleMode == 1; }
        }

       

        /// <summary>
        /// 参考商品模板，设置商品
        /// </summary>
        /// <param name="productTemplate">商品模板</param>
        public void CopyFromProductTemplate(ProductTemplate productTemplate)
        {
            // A null productTemplate throws here on the first access. Name and pinyin are copied
            // only when the template value is non-blank, so a blank template field never erases
            // them, and comparing first avoids redundant notifications.
            if (!string.IsNullOrWhiteSpace(productTemplate.ProductName) && ProductName != productTemplate.ProductName)
            {
                ProductName = productTemplate.ProductName;
            }
            if (!string.IsNullOrWhiteSpace(productTemplate.Pinyin) && Pinyin != productTemplate.Pinyin)
            {
                Pinyin = productTemplate.Pinyin;
            }
            if (!string.IsNullOrWhiteSpace(productTemplate.ProductPackageId) && ProductPackageId != productTemplate.ProductPackageId)
            {
                ProductPackageId = productTemplate.ProductPackageId;
                // Id "0" is treated as no package, so the name is cleared without a lookup.
                if (productTemplate.ProductPackageId == "0")
                {
                    ProductPackageName = string.Empty;
                }
                else { 
                    // Otherwise the name is fetched by id. If no package is found,
                    // ProductPackageName keeps its previous value even though the id has already
                    // changed.
                    ProductPackage productPackage = ProductService.SelectProductPackageById(productTemplate.ProductPackageId);
                    if (productPackage != null)
                    {
                        ProductPackageName = productPackage.ProductPackageName;
                    }
                }
            }
            // These three fields only require non-null, so an empty template string does overwrite
            // and clear them.
            if (productTemplate.ProduceAddress!=null && ProduceAddress != productTemplate.ProduceAddress)
            {
                ProduceAddress = productTemplate.ProduceAddress;
            }
            if (productTemplate.ProductSpec != null && ProductSpec != productTemplate.ProductSpec)
            {
                ProductSpec = productTemplate.ProductSpec;
            }
            if (productTemplate.ImageName != null && ImageName != productTemplate.ImageName)
            {
                ImageName = productTemplate.ImageName;
            }
        }
        /// <summary>
        /// Caches the first computed unit; null means it has not been computed yet.
        /// </summary>
        private string _unit = null;


        /// <summary>
        /// 计量单位。
        /// 供货方式为”按件“时，为 件；
        /// 供货方式为”称重“时，为全局设置中称重单位。
        /// </summary>
        public string Unit
        {
            get
            {
                // Once a unit is cached, later SupplyMode changes do not alter it. If SupplyMode
                // is neither 1 nor 2, nothing is cached and null is returned, so the check runs
                // again on the next read.
                if (_unit != null) return _unit;
                if (SupplyMode == 2)
                {
                    _unit = "件";
                }
                else if (SupplyMode == 1)
                {
                    _unit = TenantConfig.GetProductWeightUnit();
                }
                return _unit;
            }
        }

        #endregion 业务逻辑

        #region 扩展字段

        public long Index { get; set; }
        public string IndexAsString
        {
            // Index -1 hides the number; any other value gets a trailing dot, so Index 3 gives
            // "3.".
            get { return Index == -1 ? "" : Index + "."; }
        }
        #endregion 扩展字段

        /// <summary>
        /// 按关键词查询商品名称，或者拼音
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Like(string key)
        {
            // A blank key matches every product, so an empty filter shows the whole list.
            if (string.IsNullOrWhiteSpace(key)) return true;
            // Both sides are lowercased for a case-insensitive substring test. && binds tighter
            // than ||, so the condition reads as a name match or a pinyin match; for example, key
            // "Ap" matches ProductName "apple".
            if (ProductName != null && ProductName.ToLower().Contains(key.ToLower())
                || (Pinyin != null && Pinyin.ToLower().Contains(key.ToLower())))
                return true;
            return false;
        }

        /// <summary>
        /// 复制来自接口的商品的修改信息。
        /// 注意！以后，商品的字段修改时，新增字段，应该在这里重新检查！
        /// </summary>
        /// <param name="newProduct"></param>
        public void CopyFrom(Product newProduct)
        {
            // Only non-null incoming values overwrite, so a partial update leaves the other fields
            // unchanged and cannot set any of them back to null.
            if (newProduct.InventoryCount != null)
            {
                InventoryCount = newProduct.InventoryCount;
            }
            if (newProduct.InventoryWeight != null)
            {
                InventoryWeight = newProduct.InventoryWeight;
            }
            if (newProduct.EnableFlag != null)
            {
                EnableFlag = newProduct.EnableFlag;
            }
            // The prices are set before SaleMode; each setter recomputes SalePriceAsString, and
            // after the last one the text reflects all the new values.
            if (newProduct.PackagePrice != null)
            {
                PackagePrice = newProduct.PackagePrice;
            }
            if (newProduct.WeightPrice != null)
            {
                WeightPrice = newProduct.WeightPrice;
            }
            if (newProduct.SaleMode != null)
            {
                SaleMode = newProduct.SaleMode;
            }
            if (newProduct.SupplyCarNo != null)
            {
                SupplyCarNo = newProduct.SupplyCarNo;
            }
            // SupplyBatchState is an auto-property, so unlike the fields above, updating it raises
            // no change notification.
            if (newProduct.SupplyBatchState != null)
            {
                SupplyBatchState = newProduct.SupplyBatchState;
            }
        }

    }
}
