using System.Windows;
using NordeTec.common;
using NordeTec.common.cache;
using NordeTec.confirm.window;
using NordeTec.login.window;
using NordeTec.sync.service;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 主窗口：员工登录后打开
    /// </summary>
    public partial class SaleWindow : Window
    {
        public static SaleWindow Current;

        public SaleWindow()
        {
            InitializeComponent();
            Current = this;
            Closed += (s, e) =>
            {
                if (Current == this) Current = null;
            };
            TenantNameTextBlock.Text = TenantInfoCache.TenantInfo?.TenantName;
            ResetEmployeeInfo();
        }

        /// <summary>
        /// 显示当前营业员
        /// </summary>
        public void ResetEmployeeInfo()
        {
            Dispatcher.Invoke(() =>
            {
                var employee = TenantInfoCache.Employee;
                EmployeeTextBlock.Text = employee == null ? "" : "营业员:" + employee.EmployeeName + "(" + employee.EmployeeCode + ")";
            });
        }

        /// <summary>
        /// 账户已清空：清除缓存和本地数据，回到租户登录
        /// </summary>
        public void ClearDataAndRestart()
        {
            Dispatcher.Invoke(() =>
            {
                ClearUtils.StopAll();
                var loginWindow = new LoginWindow();
                loginWindow.Show();
                Close();
                new MessageWindow("账户已清空  请重新登录！", false, false, loginWindow).ShowDialog(true, true);
            });
        }

        /// <summary>
        /// 退出登录并关闭 (登录窗口已由调用方打开)
        /// </summary>
        public void DoLogoutAndClose()
        {
            Dispatcher.Invoke(() =>
            {
                SyncService.CloseInterval();
                ByHttpClient.RemoveToken();
                Close();
            });
        }

        /// <summary>
        /// 盘点
        /// </summary>
        private void Inventory_Click(object sender, RoutedEventArgs e)
        {
            if (!common.byenum.PermissionEnum.Check(common.byenum.PermissionEnum.InventoryCheck, this)) return;
            new inventory.window.InventoryWindow(this).ShowDialog();
        }
    }
}
