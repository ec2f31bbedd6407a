/*
 * Holds one line of a supply order: the product it refers to, copies of that product's details,
 * and the quantity, price and total supplied, plus display strings derived from them. SupplyMode 2
 * means supply by package count and SupplyMode 1 means supply by weight. Every derived property
 * branches on that value; any other value, including null, yields false, null or an empty string.
 * Weight units are read from TenantConfig when a property is read, except that Unit caches its
 * first non-null result.
 */
using System.Collections.Generic;
using NordeTec.common.utils;
using NordeTec.tenant.model;
namespace NordeTec.supply.model
{
    /// <summary>
    /// 供应商订单项目
    /// </summary>
    public class SupplyItem
    {
		private string id;
		private int? px;
		private string supplyId;
		private string productId;
		private int? supplyMode;
		private decimal? packageCount;
		private decimal? packagePrice;
		private decimal? supplyWeight;
		private decimal? weightPrice;
		/// <summary>
		/// Stored as set; nothing in this class derives it from count, weight or price.
		/// </summary>
		private decimal? totalMoney;
		private string productCode;
		private string productName;
		private string productPackageName;
		private string productProduceAddress;
		private decimal? productInventoryCount;
		private string productTemplateId;
		private decimal? productSaleCount;
		private decimal? productSaleWeight;
		private string productSpec;
		private int? productDidData;

		public string Id { get => id; set => id = value; }
		public int? Px { get => px; set => px = value; }
		public string SupplyId { get => supplyId; set => supplyId = value; }
		public string ProductId { get => productId; set => productId = value; }
		public int? SupplyMode { get => supplyMode; set => supplyMode = value; }
		/// <summary>
		/// This is a lifted comparison, so a null SupplyMode gives false and these two properties
		/// never return null despite the bool? type.
		/// </summary>
		public bool? IsSupplyByPackage { get => (this.SupplyMode == 2); }
		public bool? IsSupplyByWeight { get => (this.SupplyMode == 1); }
		public decimal? PackageCount { get => packageCount; set => packageCount = value; }
		public decimal? PackagePrice { get => packagePrice; set => packagePrice = value; }
		public decimal? SupplyWeight { get => supplyWeight; set => supplyWeight = value; }
		public decimal? WeightPrice { get => weightPrice; set => weightPrice = value; }
		public decimal? TotalMoney { get => totalMoney; set => totalMoney = value; }
		public string ProductCode { get => productCode; set => productCode = value; }
		public string ProductName { get => productName; set => productName = value; }
		public string ProductPackageName { get => productPackageName; set => productPackageName = value; }
		public string ProductProduceAddress { get => productProduceAddress; set => productProduceAddress = value; }
		public decimal? ProductInventoryCount { get => productInventoryCount; set => productInventoryCount = value; }
		public string ProductTemplateId { get => productTemplateId; set => productTemplateId = value; }
		public decimal? ProductSaleCount { get => productSaleCount; set => productSaleCount = value; }
		public decimal? ProductSaleWeight { get => productSaleWeight; set => productSaleWeight = value; }
		public string ProductSpec { get => productSpec; set => productSpec = value; }
		public int? ProductDidData { get => productDidData; set => productDidData = value; }
        // 以下为虚拟属性
        private string _unit = null;
        public string Unit {
            get {
                // Once a unit is cached it is never recomputed, so changing SupplyMode after the
                // first read keeps the old unit.
                if (this._unit == null)
                {
                    if (this.SupplyMode == 2) {
                        this._unit = "件";
                    }
                    else if (this.SupplyMode == 1) {
                        this._unit = TenantConfig.GetProductWeightUnit();
                    }
                }
                return this._unit;
            }
        }
        public string SupplyCountOrWeight
        {
            get
            {
				if (this.SupplyMode == 2)
                {
					// Package mode shows the count in pieces and appends the weight only when it
					// is non-zero. PackageCount 3 with SupplyWeight 12.5 gives "3件/12.5" followed
					// by the tenant weight unit; with a weight of 0 or null it gives just "3件".
					string userSupplyCountAndWeight = MathCalculateUtil.ToString(PackageCount, "0.####") + "件";
                    if (this.SupplyWeight.GetValueOrDefault() != 0)
                    {
						userSupplyCountAndWeight += "/" + MathCalculateUtil.ToString(SupplyWeight, "0.####") + TenantConfig.GetProductWeightUnit();
                    }
					return userSupplyCountAndWeight;
				}
				else if(this.IsSupplyByWeight == true)
                {
					// Weight mode shows only the weight and unit. A null weight is passed through
					// to the formatter unchanged.
					return MathCalculateUtil.ToString(SupplyWeight, "0.####") + TenantConfig.GetProductWeightUnit();
				} else
                {
					return "";
                }
            }
        }

        /// <summary>
        /// 单品供货数量(件)展示字符串，如果数量为0则返回\
        /// </summary>
        public string PackageCountAsString
        {
            // Null and zero both map to a backslash placeholder, so an unset count and an explicit
            // zero display the same way.
            get { return this.PackageCount.GetValueOrDefault() == 0 ? "\\" : MathCalculateUtil.ToString(PackageCount, "0.####"); }
        }
        /// <summary>
        /// 单品供货重量(kg)展示字符串，如果数量为0则返回\
        /// </summary>
        public string SupplyWeightAsString
        {
            get { return this.SupplyWeight.GetValueOrDefault() == 0 ? "\\" : MathCalculateUtil.ToString(SupplyWeight, "0.####"); }
        }
        /// <summary>
        /// 单品售价(元)展示字符串
        /// </summary>
        public string SupplyPriceAsString
        {
            get
            {
                // Picks the price field that matches the mode and rounds it to exactly two
                // decimals. A null price is shown as 0.
                if (SupplyMode == 2) {
                    return MathCalculateUtil.RoundAsStringWithDecimalExactly(PackagePrice.GetValueOrDefault(), 2);
                }
                else if(SupplyMode == 1) {
                    return MathCalculateUtil.RoundAsStringWithDecimalExactly(WeightPrice.GetValueOrDefault(), 2);
                } else
                {
                    return "";
                }
            }
        }
    }
}
