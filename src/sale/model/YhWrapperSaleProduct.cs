/*
 * Wraps one SaleProduct for entering its Yh amount as text. The constructor shows PreYhMoney to
 * two decimals, treating null as 0, and records RealMoney, or 0 when null, as MaxYh. Typed text is
 * normalized by InputCheck.MakeDecimalValue and capped at 9999.99 as a string; the parsed number
 * itself is not kept.
 */
using NordeTec.common;
using NordeTec.common.model;
using NordeTec.common.utils;

namespace NordeTec.sale.model
{
    public class YhWrapperSaleProduct : NotifyPropertyChangedModel
    {
        private string _yhForInput;

        public SaleProduct SaleProduct { get; private set; }
        public decimal MaxYh { get; private set; }

        public YhWrapperSaleProduct(SaleProduct saleProduct)
        {
            SaleProduct = saleProduct;
            _yhForInput = MathCalculateUtil.RoundAsStringWithDecimalExactly(saleProduct.PreYhMoney.GetValueOrDefault(),2);
            MaxYh = this.SaleProduct.RealMoney.GetValueOrDefault();
        }

        public string YhForInput
        {
            set
            {
                value = InputCheck.MakeDecimalValue(value);
                var count = new decimal(0);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    count = System.Convert.ToDecimal(value);
                    if (count > (decimal)9999.99)
                    {
                        value = "9999.99";
                    }
                }
                _yhForInput = value;
                OnPropertyChanged("YhForInput");
            }
            get { return _yhForInput; }
        }

        //是否已经计算
        public bool IsCalculated
        {
            // False when SaleProduct is null rather than throwing; otherwise true only when
            // SupplyBatchState equals 2.
            get { return SaleProduct != null && SaleProduct.SupplyBatchState == 2; }
        }
    }
}
