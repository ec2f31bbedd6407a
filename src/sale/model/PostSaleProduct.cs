/*
 * Describes one entry in PostSale.ProductList: the product it refers to, its count, unit, package
 * and weight prices, weight, sale mode and money amounts. It is a plain mutable container whose
 * properties pass values straight to their fields, so no amount is computed or checked here.
 */
namespace NordeTec.sale.model
{
    public class PostSaleProduct
    {
        private string _id;
        private string _productId;
        private decimal? _productCount;
        private decimal? _productPrice;
        /// <summary>
        /// PackagePrice, WeightPrice and SaleMode have the same names and types as on PostProduct,
        /// but no code here links or copies them.
        /// </summary>
        private decimal? _packagePrice;
        private decimal? _weightPrice;
        private decimal? _productWeight;
        private int? _saleMode;
        /// <summary>
        /// All amounts are nullable, so an entry whose value was never set holds null rather than
        /// zero. Totals built from these amounts need to handle null.
        /// </summary>
        private decimal? _preYhMoney;
        private decimal? _realMoney;
        private decimal? _saleMoney;
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        public decimal? ProductCount
        {
            get { return _productCount; }
            set { _productCount = value; }
        }

        public decimal? ProductPrice
        {
            get { return _productPrice; }
            set { _productPrice = value; }
        }

        public decimal? PackagePrice
        {
            get { return _packagePrice; }
            set { _packagePrice = value; }
        }

        public decimal? WeightPrice
        {
            get { return _weightPrice; }
            set { _weightPrice = value; }
        }

        public decimal? ProductWeight
        {
            get { return _productWeight; }
            set { _productWeight = value; }
        }

        public int? SaleMode
        {
            get { return _saleMode; }
            set { _saleMode = value; }
        }

        public decimal? PreYhMoney
        {
            get { return _preYhMoney; }
            set { _preYhMoney = value; }
        }

        public decimal? RealMoney
        {
            get { return _realMoney; }
            set { _realMoney = value; }
        }

        public decimal? SaleMoney
        {
            get { return _saleMoney; }
            set { _saleMoney = value; }
        }
    }
}
