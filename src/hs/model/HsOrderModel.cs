/*
 * Wraps one SupplyBalance for the accounting and removal order windows and exposes its products as
 * an observable collection for binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NordeTec.supply.model;

namespace NordeTec.hs.model
{
    /// <summary>
    /// 核算单、下架单窗口的数据：单据及其商品
    /// </summary>
    public class HsOrderModel
    {
        public HsOrderModel(SupplyBalance supplyBalance)
        {
            SupplyBalance = supplyBalance;
            // A null ProductList becomes an empty collection. The items are copied in, so adding
            // or removing rows later leaves ProductList unchanged.
            ObservedOverviewProducts = new ObservableCollection<SupplyBalanceProduct>(supplyBalance.ProductList ?? new List<SupplyBalanceProduct>());
        }

        public SupplyBalance SupplyBalance { get; }

        public ObservableCollection<SupplyBalanceProduct> ObservedOverviewProducts { get; }
    }
}
