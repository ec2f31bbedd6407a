/*
 * Wraps one Product for settlement and derives its total consignment fee from a unit fee kept as
 * text. The DxFee setter sanitizes and caps the text, then notifies both DxFee and TotalDxFee so
 * bound views refresh the total. Setting HsTypeCode to HsTypeEnum.FreeType clears a non-empty
 * DxFee through that same setter.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NordeTec.common;
using NordeTec.common.utils;
using NordeTec.product.model;
using NordeTec.Properties;

namespace NordeTec.hs.model
{
    /// <summary>
    /// 核算时的一个商品：按数量核算 (HsTypeCode 2) 时填写单位代销费 DxFee
    /// </summary>
    public class HsProduct : INotifyPropertyChanged
    {
        private int _hsTypeCode;
        private string _dxFee;

        public HsProduct(Product product)
        {
            Product = product;
        }

        public Product Product { get; }

        /// <summary>
        /// 核算方式：按批次 (1) 时清空单位代销费，同总代销费
        /// </summary>
        public int HsTypeCode
        {
            get { return _hsTypeCode; }
            set
            {
                _hsTypeCode = value;
                // Clearing through the DxFee setter rather than the field also raises the
                // TotalDxFee notice, so the shown total drops to 0.
                if (value == HsTypeEnum.FreeType && !string.IsNullOrEmpty(DxFee))
                {
                    DxFee = "";
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 单位代销费 (输入)，同总代销费：只留数字，超过 99999.99 按 99999.99
        /// </summary>
        public string DxFee
        {
            get { return _dxFee; }
            set
            {
                value = InputCheck.MakeDecimalValue(value);
                // An empty or whitespace value skips the conversion, which would otherwise throw
                // in Convert.ToDecimal. Example: "123456" stays above the cap and is stored as
                // "99999.99".
                if (!string.IsNullOrWhiteSpace(value) && Convert.ToDecimal(value) > 99999.99M)
                {
                    value = "99999.99";
                }
                _dxFee = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(TotalDxFee));
            }
        }

        /// <summary>
        /// 商品代销费：称重上架按销售重量、按件上架按销售件数乘单位代销费，保留两位
        /// </summary>
        public decimal TotalDxFee
        {
            get
            {
                // A blank fee counts as 0 and a null quantity counts as 0. Weight is checked
                // first, so a product flagged both ways uses SaleWeight. Example: fee "2.5" on a
                // by-package product with SaleCount 4 gives 10.00.
                var unitDxFee = string.IsNullOrWhiteSpace(DxFee) ? 0 : Convert.ToDecimal(DxFee);
                if (Product.IsSupplyByWeight == true)
                {
                    return MathCalculateUtil.Round(unitDxFee * Product.SaleWeight.GetValueOrDefault(), 2);
                }
                if (Product.IsSupplyByPackage == true)
                {
                    return MathCalculateUtil.Round(unitDxFee * Product.SaleCount.GetValueOrDefault(), 2);
                }
                // Neither flag is true (each is null or false).
                return 0;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
