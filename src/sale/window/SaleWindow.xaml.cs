using System.Windows;
using NordeTec.common;
using NordeTec.common.cache;
using NordeTec.confirm.window;
using NordeTec.employee.service;
using NordeTec.login.window;
using NordeTec.sync.service;
using NordeTec.system.model;
using NordeTec.tenant.model;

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
        /// 锁屏：输入当前营业员密码解锁
        /// </summary>
        private void Lock_Click(object sender, RoutedEventArgs e)
        {
            new LockWindow(this).ShowDialog();
        }

        /// <summary>
        /// 交班：切换营业员 (可选员工同登录窗口)
        /// </summary>
        private void ResetEmployee_Click(object sender, RoutedEventArgs e)
        {
            var list = EmployeeService.SelectAllEmployee();
            var employees = TenantConfig.AllowEmployeeLogin() ? list : list.FindAll(employee => employee.EmployeeCode == "0000");
            new EmployeeResetWindow(this, SystemParam.Get("employee_code"), employees).ShowDialog();
        }

        /// <summary>
        /// 退出：确认密码后关闭程序
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            var passwordConfirmWindow = new PasswordConfirmWindow(this, "退出确认");
            passwordConfirmWindow.ConfirmButtonClick += () => Application.Current.Shutdown();
            passwordConfirmWindow.ShowDialog();
        }

        /// <summary>
        /// 盘点
        /// </summary>
        private void Inventory_Click(object sender, RoutedEventArgs e)
        {
            if (!common.byenum.PermissionEnum.Check(common.byenum.PermissionEnum.InventoryCheck, this)) return;
            new inventory.window.InventoryWindow(this).ShowDialog();
        }

        /// <summary>
        /// 货主单据
        /// </summary>
        private void SupplierOrder_Click(object sender, RoutedEventArgs e)
        {
            new supply.window.SupplierOrderWindow(this).ShowDialog();
        }
    }
}
