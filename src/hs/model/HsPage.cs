/*
 * Adds bindable totals to the paging model for accounting and removal order lists: nine decimal
 * amounts, counts and weights. Each setter stores its value and calls the inherited
 * OnPropertyChanged without a name, raising the event on every assignment, even when the value is
 * unchanged.
 */
using NordeTec.common;

namespace NordeTec.hs.model
{
    /// <summary>
    /// 核算单、下架单列表的分页和合计
    /// </summary>
    public class HsPage : ByPage
    {
        /// <summary>
        /// The backing fields start at 0, so the totals show zero until a query fills them.
        /// </summary>
        private decimal _saleMoney;
        private decimal _dxMoney;
        private decimal _szMoney;
        private decimal _hsMoney;
        private decimal _supplyCount;
        private decimal _supplyWeight;
        /// <summary>
        /// Counts are decimal like the money fields, so a fractional value is kept as it is.
        /// </summary>
        private decimal _saleCount;
        private decimal _saleWeight;
        private decimal _primeMoney;

        /// <summary>
        /// 货款金额
        /// </summary>
        public decimal SaleMoney
        {
            get => _saleMoney;
            set
            {
                _saleMoney = value;
                // No name is passed here; the inherited method has to determine which property
                // changed.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 代销费
        /// </summary>
        public decimal DxMoney
        {
            get => _dxMoney;
            set
            {
                _dxMoney = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 费用支出
        /// </summary>
        public decimal SzMoney
        {
            get => _szMoney;
            set
            {
                _szMoney = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 核算货款
        /// </summary>
        public decimal HsMoney
        {
            get => _hsMoney;
            set
            {
                _hsMoney = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 上架件数
        /// </summary>
        public decimal SupplyCount
        {
            get => _supplyCount;
            set
            {
                _supplyCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 上架重量
        /// </summary>
        public decimal SupplyWeight
        {
            get => _supplyWeight;
            set
            {
                _supplyWeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 销售件数
        /// </summary>
        public decimal SaleCount
        {
            get => _saleCount;
            set
            {
                _saleCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 销售重量
        /// </summary>
        public decimal SaleWeight
        {
            get => _saleWeight;
            set
            {
                _saleWeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 销售金额
        /// </summary>
        public decimal PrimeMoney
        {
            get => _primeMoney;
            set
            {
                _primeMoney = value;
                OnPropertyChanged();
            }
        }
    }
}
