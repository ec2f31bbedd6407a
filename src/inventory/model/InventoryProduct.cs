/*
 * Extends Product with the quantity entered during a stock count. AfterCount raises a change
 * notice so the product's tile updates.
 */
using NordeTec.product.model;

namespace NordeTec.inventory.model
{
    /// <summary>
    /// 盘点商品
    /// </summary>
    public class InventoryProduct : Product
    {
        private decimal? _afterCount;

        /// <summary>
        /// 盘点前库存：称重上架为库存重量，否则为库存件数
        /// </summary>
        public decimal? BeforeCount
        {
            // Only SupplyMode 1 reads InventoryWeight; null or any other mode reads
            // InventoryCount.
            get { return SupplyMode == 1 ? InventoryWeight : InventoryCount; }
        }

        /// <summary>
        /// 盘点后数量
        /// </summary>
        public decimal? AfterCount
        {
            get { return _afterCount; }
            set
            {
                // 盘点商品块显示并标记盘点数量
                _afterCount = value;
                OnPropertyChanged("AfterCount");
            }
        }
    }
}
