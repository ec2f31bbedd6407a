/*
 * Shows a read-only receipt of one supplier payment document. Every text field is filled once in
 * the constructor from the document and the cached tenant name.
 */
using System.Windows;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.supply.model;

namespace NordeTec.supply.window
{
    /// <summary>
    /// 付款单据明细：金额、抹零和支付方式
    /// </summary>
    public partial class PaySupplyListWindow : Window
    {
        public PaySupplyListWindow(Window owner, SupplyBalance supplyBalance)
        {
            InitializeComponent();
            Owner = owner;
            double basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            // Size scales with the base font; at 12 it gives 600 by 192.
            Width = basicFontSize * 50;
            Height = basicFontSize * 16;

            Tenant.Text = TenantInfoCache.TenantInfo.TenantName + "(" + supplyBalance.DocumentTypeName + "单)";
            Supplier.Text = "货主:" + supplyBalance.SupplierName;
            MobilePhone.Text = "手机:" + supplyBalance.SupplierMobilePhone;
            // An unset recorded time prints as 0001-01-01 00:00:00.
            CreatedTime.Text = "录入:" + supplyBalance.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            Employee.Text = "职员:" + supplyBalance.EmployeeName;
            Order.Text = "单号:" + supplyBalance.BalanceCode;
            PayMode.Text = "支付方式:" + supplyBalance.ZFFS;
            // Null amounts count as 0. The same two-decimal string goes to both the figure text
            // and Dx.MoneyToUpper, so both come from one rounded value; for example, 12.5 becomes
            // "12.50".
            string jsje = MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.PayMoney.GetValueOrDefault(), 2);
            string yhje = MathCalculateUtil.RoundAsStringWithDecimalExactly(supplyBalance.PayDiscountMoney.GetValueOrDefault(), 2);
            Jsje.Text = "结算金额:￥" + jsje;
            DxJsje.Text = Dx.MoneyToUpper(jsje);
            Yhje.Text = "抹零金额:￥" + yhje;
            DxYhje.Text = Dx.MoneyToUpper(yhje);
            Description.Text = "备注:" + supplyBalance.Description;
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            // The owner is activated before this window closes, so focus goes back to it.
            Owner.Activate();
            Close();
        }
    }
}
