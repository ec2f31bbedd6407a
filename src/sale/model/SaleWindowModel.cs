/*
 * Keeps the front-page cart and its totals, and turns the cart into either a held order saved
 * through SqliteHelper or a Sale for the cashier dialog. Rows come from GetCartProduct, are filled
 * by the product dialog and added with Put. Put, Remove and Clear all end in ResetTotalMoney, so
 * the decimal totals and their two-decimal strings stay in step with the cart when it changes
 * through them. Return mode and make-up mode are flags read when rows are created and when
 * MakeSale runs. Hold saves the cart and then empties it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.pending.model;
using NordeTec.product.model;
using NordeTec.vip.model;

namespace NordeTec.sale.model
{
    //首页收银区：购物车、销售模式（销售/退货/补单）与合计。
    public class SaleWindowModel : NotifyPropertyChangedModel
    {
        private bool _isBackSaleMode;
        private bool _isBd;
        private DateTime? _bdTime;
        private string _totalMoneyAsString = "0.00";
        private string _yhMoneyAsString = "0.00";
        private string _realMoneyAsString = "0.00";

        /// <summary>
        /// Bound as the cart list; change it through Put, Remove and Clear so the totals are
        /// recomputed.
        /// </summary>
        public ObservableCollection<CartProduct> CartProducts { get; } = new ObservableCollection<CartProduct>();

        //退货模式
        public bool IsBackSaleMode
        {
            set
            {
                _isBackSaleMode = value;
                OnPropertyChanged("IsBackSaleMode");
            }
            get { return _isBackSaleMode; }
        }

        //补单模式
        public bool IsBd
        {
            set
            {
                _isBd = value;
                OnPropertyChanged("IsBd");
            }
            get { return _isBd; }
        }

        //补单的销售时间
        public DateTime? BdTime
        {
            set
            {
                _bdTime = value;
                OnPropertyChanged("BdTime");
            }
            get { return _bdTime; }
        }

        //商品金额合计
        public decimal TotalMoney { get; private set; }

        //货主抹零合计
        public decimal YhMoney { get; private set; }

        public string TotalMoneyAsString
        {
            set
            {
                _totalMoneyAsString = value;
                OnPropertyChanged("TotalMoneyAsString");
            }
            get { return _totalMoneyAsString; }
        }

        public string YhMoneyAsString
        {
            set
            {
                _yhMoneyAsString = value;
                OnPropertyChanged("YhMoneyAsString");
            }
            get { return _yhMoneyAsString; }
        }

        //应收 = 商品金额 - 货主抹零
        public string RealMoneyAsString
        {
            set
            {
                _realMoneyAsString = value;
                OnPropertyChanged("RealMoneyAsString");
            }
            get { return _realMoneyAsString; }
        }

        //商品对应的购物车行：已在购物车中则修改该行，否则新建一行
        public CartProduct GetCartProduct(Product product)
        {
            // Rows match by product Id, so picking a product already in the cart edits that row. A
            // new row takes the current return-mode flag and keeps it even if the mode later
            // changes.
            return CartProducts.FirstOrDefault(c => c.Product.Id == product.Id) ?? new CartProduct(product, IsBackSaleMode);
        }

        //商品弹窗确认后放入购物车
        public void Put(CartProduct cartProduct)
        {
            // Editing an existing row passes the same instance back, so it is not added twice.
            // Totals are recomputed in both cases because InitValue may have changed the amounts.
            if (!CartProducts.Contains(cartProduct))
            {
                CartProducts.Add(cartProduct);
            }
            ResetTotalMoney();
        }

        public void Remove(CartProduct cartProduct)
        {
            CartProducts.Remove(cartProduct);
            cartProduct.Product.SelectedCount = 0;
            cartProduct.Product.SelectedWeight = 0;
            ResetTotalMoney();
        }

        public void Clear()
        {
            // Iterates over a copy because Remove changes CartProducts, and changing an
            // ObservableCollection while enumerating it throws.
            foreach (var cartProduct in CartProducts.ToList())
            {
                Remove(cartProduct);
            }
        }

        //挂单：购物车写入 t_pending_sale 与 t_pending_sale_product，然后清空购物车
        public void Hold(Vip vip, string employeeId, DateTime now)
        {
            // Expects a non-empty cart, because the header's SupplierId comes from the first row.
            // The code is GD followed by the time to the millisecond. Without a customer, VipId is
            // stored as an empty string while the other customer fields stay null.
            var pendingSale = new PendingSale
            {
                Id = Guid.NewGuid().ToString("N"),
                DocumentType = DocumentTypeEnum.GD.Code,
                SaleCode = DocumentTypeEnum.GD.Code + now.ToString("yyyyMMddHHmmssfff"),
                VipId = vip == null ? "" : vip.Id,
                VipCode = vip == null ? null : vip.VipCode,
                VipName = vip == null ? null : vip.VipName,
                VipMobilePhone = vip == null ? null : vip.MobilePhone,
                SupplierId = CartProducts[0].Product.SupplierId,
                ProductCount = CartProducts.Sum(c => c.Count),
                ProductWeight = CartProducts.Sum(c => c.Weight),
                SaleMoney = TotalMoney,
                PreYhMoney = YhMoney,
                State = 1,
                CreatedTime = now,
                CreatedTimestamp = new DateTimeOffset(now).ToUnixTimeMilliseconds(),
                CreatedUser = employeeId
            };
            // Px numbers rows from 1 in cart order, and SaleId links each row to the header's new
            // Id.
            pendingSale.ProductList = CartProducts.Select((c, i) => new PendingSaleProduct
            {
                Id = Guid.NewGuid().ToString("N"),
                Px = i + 1,
                SaleId = pendingSale.Id,
                ProductId = c.Product.Id,
                ProductTemplateId = c.Product.ProductTemplateId,
                SupplierId = c.Product.SupplierId,
                SupplyBatchId = c.Product.SupplyBatchId,
                SupplyBatchCode = c.Product.SupplyBatchCode,
                SupplyBatchState = c.Product.SupplyBatchState,
                SupplyCarNo = c.Product.SupplyCarNo,
                SupplyMode = c.Product.SupplyMode,
                SaleMode = c.Product.SaleMode,
                ProductCount = c.Count,
                ProductWeight = c.Weight,
                ProductPrice = c.Price,
                SaleMoney = c.TotalMoney,
                PreYhMoney = c.YhMoney,
                State = 1
            }).ToList();
            // The header is inserted before its rows, and the cart is cleared only after both
            // inserts return.
            SqliteHelper.Instance.Insert(pendingSale);
            SqliteHelper.Instance.Insert(pendingSale.ProductList);
            Clear();
        }

        //收银的销售单：退货模式为退货单，补单模式标记补单，时间为所选日期
        public Sale MakeSale(DateTime now)
        {
            // A make-up sale with a chosen day gets that day plus the current clock time, so at
            // 14:05:30 it is stamped 14:05:30 on the chosen day; otherwise CreatedTime is left
            // null. Id is also left null, and SaleCashierModel copies it and these totals into the
            // posted sale.
            return new Sale
            {
                DocumentType = IsBackSaleMode ? DocumentTypeEnum.XT.Code : DocumentTypeEnum.XS.Code,
                SaleMoney = TotalMoney,
                PreYhMoney = YhMoney,
                Bd = IsBd ? (byte?)1 : null,
                CreatedTime = IsBd && BdTime != null ? BdTime.Value.Date + now.TimeOfDay : (DateTime?)null,
                ProductList = CartProducts.Select(c => new SaleProduct
                {
                    ProductId = c.Product.Id,
                    ProductName = c.Product.ProductName,
                    ProductCode = c.Product.ProductCode,
                    ProductSpec = c.Product.ProductSpec,
                    ProductPackageName = c.Product.ProductPackageName,
                    SupplierId = c.Product.SupplierId,
                    SupplierName = c.Product.SupplierName,
                    SupplyBatchId = c.Product.SupplyBatchId,
                    SupplyBatchCode = c.Product.SupplyBatchCode,
                    SupplyMode = c.Product.SupplyMode,
                    SaleMode = c.Product.SaleMode,
                    ProductCount = c.Count,
                    ProductWeight = c.Weight,
                    ProductPrice = c.Price,
                    SaleMoney = c.TotalMoney,
                    PreYhMoney = c.YhMoney
                }).ToList()
            };
        }

        //重置合计
        private void ResetTotalMoney()
        {
            TotalMoney = CartProducts.Sum(c => c.TotalMoney);
            YhMoney = CartProducts.Sum(c => c.YhMoney);
            TotalMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney, 2);
            YhMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(YhMoney, 2);
            // The due amount shown is the goods total minus owner rounding; for example, 120.50
            // and 0.50 give 120.00.
            RealMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(TotalMoney - YhMoney, 2);
        }
    }
}
