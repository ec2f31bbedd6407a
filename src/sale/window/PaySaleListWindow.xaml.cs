/*
 * Shows one sale read-only: the header labels, the product lines as the list source, and the three
 * money totals formatted to two decimals. Closing reactivates the owner.
 */
using System.Windows;
using System.Windows.Input;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.sale.model;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 付款单据的明细：一张销售单的商品和金额
    /// </summary>
    public partial class PaySaleListWindow : Window
    {
        public PaySaleListWindow(Window owner, Sale sale)
        {
            InitializeComponent();
            this.Owner = owner;
            // The BasicFontSize resource must hold a double. The window is 50 by 30 font sizes, so
            // 14 gives 700 by 420.
            double basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            this.Width = basicFontSize * 50;
            this.Height = basicFontSize * 30;

            this.Tenant.Text = TenantInfoCache.TenantInfo.TenantName + "(" + sale.DocumentTypeName + "单)";
            this.Vip.Text = "客户:" + sale.VipName;
            this.MobilePhone.Text = "手机:" + sale.VipMobilePhone;
            // A missing RecordedTime shows the default DateTime value instead of failing.
            this.CreatedTime.Text = "录入:" + sale.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            this.Employee.Text = "职员:" + sale.EmployeeName;
            this.Order.Text = "单号:" + sale.SaleCode;
            // ZFFS is null when the sale has no pay list, which leaves the label without a value.
            this.PayMode.Text = "支付方式:" + sale.ZFFS;
            this.ProductListView.ItemsSource = sale.ProductList;
            // Missing totals are shown as 0.00.
            this.Money.Text = "商品金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.SaleMoney.GetValueOrDefault(), 2)
                              + "  实际金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.RealMoney.GetValueOrDefault(), 2)
                              + "  收款金额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(sale.ReceivedMoney.GetValueOrDefault(), 2);
            this.Description.Text = "备注:" + sale.Description;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Activates the owner before closing so focus goes back to it.
            this.Owner.Activate();
            this.Close();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be moved by dragging the element that raises this event.
            this.DragMove();
        }
    }
}
