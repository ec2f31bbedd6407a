/*
 * Holds a product's prices, weight, sale mode and enable flag as a plain mutable object. Each
 * property reads and writes its own backing field with no validation or conversion, so any value,
 * including a negative one or null, is stored as given.
 */
namespace NordeTec.sale.model
{
    public class PostProduct
    {
        private string _id;
        /// <summary>
        /// Prices and weight are nullable, so a value that was never set stays null rather than
        /// defaulting to zero.
        /// </summary>
        private decimal? _packagePrice;
        private decimal? _weightPrice;
        private decimal? _packageWeight;
        private int? _saleMode;
        private byte? _enableFlag;

        public string Id
        {
            get { return _id; }
            set { _id = value; }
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

        public decimal? PackageWeight
        {
            get { return _packageWeight; }
            set { _packageWeight = value; }
        }

        public int? SaleMode
        {
            get { return _saleMode; }
            set { _saleMode = value; }
        }

        public byte? EnableFlag
        {
            get { return _enableFlag; }
            set { _enableFlag = value; }
        }
    }
}
