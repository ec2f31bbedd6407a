/*
 * Computes what the cashier dialog shows and submits for one sale: goods total, owner rounding,
 * whole-order rounding, amount due, amount received and change. The constructor fills in missing
 * line amounts, derives the totals and defaults the payment to XJ; ResetMoney then derives the
 * rounding and the amount due. Changing MlMode reruns ResetMoney, and editing the received text
 * recomputes change. MakePostSale copies the current figures and the sale's lines into the request
 * body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeTec.common;
using NordeTec.common.byenum;
using NordeTec.common.model;
using NordeTec.common.utils;
using NordeTec.pay.model;
using NordeTec.vip.model;

namespace NordeTec.sale.model
{
    //收银窗口：应收、整单抹零、支付方式、收款与找零，生成提交的销售单。
    public class SaleCashierModel : NotifyPropertyChangedModel
    {
        private readonly Sale _sale;
        private readonly Vip _vip;
        private string _mlMode = MlModeEnum.BML.Name;
        private string _realMoneyAsString;
        private string _mlMoneyAsString;
        private string _receivedMoneyAsString;
        private string _changeMoneyAsString;

        public SaleCashierModel(Sale sale, Vip vip)
        {
            _sale = sale;
            _vip = vip;
            // 来自挂单的商品行没有金额，按销售方式计算
            foreach (var saleProduct in sale.ProductList.Where(p => p.SaleMoney == null))
            {
                // Lines without SaleMoney get weight×price or count×price, so both the sums below
                // and the posted lines have an amount.
                saleProduct.CalculateSaleMoney();
            }
            // The sale's own totals win when present; otherwise the line values are summed, with
            // null counted as 0.
            SaleMoney = sale.SaleMoney ?? sale.ProductList.Sum(p => p.SaleMoney.GetValueOrDefault());
            PreYhMoney = sale.PreYhMoney ?? sale.ProductList.Sum(p => p.PreYhMoney.GetValueOrDefault());
            PayMode = PayModeEnum.XJ.Code;
            // ResetMoney needs SaleMoney and PreYhMoney already set, since it rounds their
            // difference.
            ResetMoney();
        }

        //退货单
        public bool IsBackSale
        {
            // Only the XT code counts as a return; a null DocumentType is treated as a sale.
            get { return _sale.DocumentType == DocumentTypeEnum.XT.Code; }
        }

        //商品金额
        public decimal SaleMoney { get; private set; }

        //货主抹零
        public decimal PreYhMoney { get; private set; }

        //整单抹零
        public decimal MlMoney { get; private set; }

        //应收 = 商品金额 - 货主抹零 - 整单抹零
        public decimal RealMoney { get; private set; }

        //收款 (现金可多收，找零)
        public decimal ReceivedMoney { get; private set; }

        //支付方式编码 (PayModeEnum)
        public string PayMode { get; set; }

        public string Description { get; set; }

        //整单抹零方式 (MlModeEnum 名称)
        public string MlMode
        {
            set
            {
                _mlMode = value;
                ResetMoney();
            }
            get { return _mlMode; }
        }

        public string MlMoneyAsString
        {
            set
            {
                _mlMoneyAsString = value;
                OnPropertyChanged("MlMoneyAsString");
            }
            get { return _mlMoneyAsString; }
        }

        public string RealMoneyAsString
        {
            set
            {
                _realMoneyAsString = value;
                OnPropertyChanged("RealMoneyAsString");
            }
            get { return _realMoneyAsString; }
        }

        //收款为文本属性，空时按应收
        public string ReceivedMoneyAsString
        {
            set
            {
                value = InputCheck.MakeDecimalValue(value);
                _receivedMoneyAsString = value;
                // A blank entry means exactly the amount due was received.
                ReceivedMoney = string.IsNullOrWhiteSpace(value) ? RealMoney : Convert.ToDecimal(value);
                // Change never goes negative: receiving 100 against 120 due shows 0.00, and
                // receiving 150 shows 30.00.
                ChangeMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Max(ReceivedMoney - RealMoney, 0), 2);
                OnPropertyChanged("ReceivedMoneyAsString");
            }
            get { return _receivedMoneyAsString; }
        }

        //找零
        public string ChangeMoneyAsString
        {
            set
            {
                _changeMoneyAsString = value;
                OnPropertyChanged("ChangeMoneyAsString");
            }
            get { return _changeMoneyAsString; }
        }

        //重置抹零和应收：抹分留到角，抹角分留到元，抹元角分留到十元
        private void ResetMoney()
        {
            var money = SaleMoney - PreYhMoney;
            decimal unit;
            // The unit is the step the due amount is floored to. Any other mode, including the BML
            // default, means no rounding.
            if (_mlMode == MlModeEnum.MF.Name) unit = (decimal)0.1;
            else if (_mlMode == MlModeEnum.MJF.Name) unit = 1;
            else if (_mlMode == MlModeEnum.MYJF.Name) unit = 10;
            else unit = 0;
            // Example with 123.45 left after owner rounding: MF keeps 123.40 (0.05 rounded off),
            // MJF keeps 123 (0.45), and MYJF keeps 120 (3.45).
            MlMoney = unit == 0 ? 0 : money - Math.Floor(money / unit) * unit;
            RealMoney = money - MlMoney;
            MlMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(MlMoney, 2);
            RealMoneyAsString = MathCalculateUtil.RoundAsStringWithDecimalExactly(RealMoney, 2);
            // Clearing the received text runs its setter, which resets ReceivedMoney to the new
            // amount due and change to 0.00. This is why RealMoney has to be assigned before this
            // line.
            ReceivedMoneyAsString = "";
        }

        //提交的销售单
        public PostSale MakePostSale()
        {
            // OrderPayMoney carries the amount received, change included, while the single pay
            // entry records the amount due under the chosen mode. A null DocumentType is posted as
            // XS. Each line's price goes to WeightPrice when SaleMode is 1 and to PackagePrice
            // otherwise. A line's RealMoney stays null when it has no SaleMoney.
            return new PostSale
            {
                Id = _sale.Id,
                DocumentType = _sale.DocumentType ?? DocumentTypeEnum.XS.Code,
                VipId = _vip == null ? null : _vip.Id,
                SaleMoney = SaleMoney,
                MlMoney = MlMoney,
                RealMoney = RealMoney,
                OrderPayMoney = ReceivedMoney,
                Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(Description),
                Bd = _sale.Bd,
                CreatedTime = _sale.CreatedTime,
                ProductList = _sale.ProductList.Select(p => new PostSaleProduct
                {
                    ProductId = p.ProductId,
                    ProductCount = p.ProductCount,
                    ProductWeight = p.ProductWeight,
                    ProductPrice = p.ProductPrice,
                    WeightPrice = p.SaleMode == 1 ? p.ProductPrice : null,
                    PackagePrice = p.SaleMode == 1 ? null : p.ProductPrice,
                    SaleMode = p.SaleMode,
                    SaleMoney = p.SaleMoney,
                    PreYhMoney = p.PreYhMoney.GetValueOrDefault(),
                    RealMoney = p.SaleMoney - p.PreYhMoney.GetValueOrDefault()
                }).ToList(),
                PayList = new List<PostPay> { new PostPay { PayMode = PayMode, Money = RealMoney } }
            };
        }
    }
}
