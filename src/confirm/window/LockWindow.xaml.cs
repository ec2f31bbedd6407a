/*
 * Locks the application behind a modal password prompt for the cached current employee and unlocks
 * only when the typed password matches. The entry is MD5-hashed and first compared with the local
 * SQLite t_employee row for the employee code held in system parameters. On a mismatch it fetches
 * the current employee from the server in the background, refreshes the locally stored hash and
 * compares again. The custom ShowDialog places a ShadeWindow between the caller's window and this
 * one, and DoClose relies on that Owner chain to reactivate the caller's window and close both.
 */
using System.CodeDom.Compiler;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.common;
using NordeTec.common.utils;
using NordeTec.employee.model;
using NordeTec.main.window;
using NordeTec.result;
using NordeTec.system.model;

namespace NordeTec.confirm.window
{
    /// <summary>
    /// LockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LockWindow
    {
        /// <summary>
        /// Created by ShowDialog and then made this window's Owner, so DoClose can close it through
        /// Owner.
        /// </summary>
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Set while a server check is running, so another Enter or click during the request
        /// returns at once instead of starting a second request.
        /// </summary>
        private volatile bool _onLoading = false;

        public LockWindow(Window owner, string title = null)
        {
            InitializeComponent();
            if (!string.IsNullOrWhiteSpace(title))
            {
                TitleLabel.Text = title;
            }

            Owner = owner;
            // Size scales with the app-wide BasicFontSize resource; for example, 16 gives 320 by
            // 184.
            double baseFont = (double)Application.Current.Resources["BasicFontSize"];
            Width = baseFont * 20;
            Height = baseFont * 11.5;
            PasswordTextBox.Focus();
            PasswordTextBlock.Text = NordeTec.common.cache.TenantInfoCache.Employee.EmployeeName + @":";

            // For the tenant username checked here, a fixed password is filled in and the box is
            // locked, so the user only has to confirm.
            if (NordeTec.common.cache.TenantInfoCache.TenantInfo.Username == "demo_account")
            {
                PasswordTextBox.Password = "DEMO_PASSWORD";
                PasswordTextBox.IsEnabled = false;
            }
        }
        

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            var password = PasswordTextBox.Password;
            if (string.IsNullOrWhiteSpace(password))
            {
                var messageWindow = new MessageWindow("请输入密码！", false, false, this);
                messageWindow.ConfirmButtonClick += () => { PasswordTextBox.Focus(); };
                messageWindow.ShowDialog(false);
            }
            else
            {
                // The local and server comparisons both use this hash, so stored passwords must be
                // in the same MD5 form.
                var md5pwd = Md5Utils.Md5Encrypt(PasswordTextBox.Password);

                var employeeCode = SystemParam.Get("employee_code");
                SqliteHelper sqliteHelper = SqliteHelper.Instance;
                Employee employee = sqliteHelper.Query<Employee>("select * from t_employee where employee_code = @employeeCode", new[] { new SQLiteParameter("@employeeCode", employeeCode) })[0];
                if (employee.Password == md5pwd)
                {
                    DoClose();
                }else
                {
                    // A local mismatch falls back to the server copy, which covers a password
                    // changed elsewhere whose new hash has not reached the local table yet.
                    ValTenantBePassword(employee.Id, md5pwd);
                }
            }
        }

        private async void ValTenantBePassword(string employeeId, string password)
        {
            if (_onLoading)
            {
                return;

            }
            _onLoading = true;
            try
            {
                LoadingWindow.Current.Show(this);
                // The HTTP call runs on the thread pool so the UI stays responsive, and the await
                // resumes on the UI thread, so windows can be touched afterwards.
                Result<Employee> result = await Task.Run(() => ByHttpClient.Get<Employee>("/tenant/employees/current"));
                LoadingWindow.Current.Hide();

                // Only a result with code "1" and a non-empty password refreshes local data; any
                // other result falls through to the error message.
                if (result.Code == "1" && result.Data != null && !string.IsNullOrEmpty(result.Data.Password))
                {
                    Employee employee = result.Data;
                    if (employee.EmployeeCode == "0000") { SystemParam.Set("password", employee.Password); }
                    // Writes only Id and Password, so the next unlock can succeed locally without
                    // a request.
                    SqliteHelper.Instance.Update(new Employee() { Id = employee.Id, Password = employee.Password });

                    if (employee.Password == password)
                    {
                        DoClose();
                        return;
                    }
                }

                var messageWindow = new MessageWindow("密码不正确！", false, false, this, MessageType.Error);
                messageWindow.ConfirmButtonClick += () => { PasswordTextBox.Focus(); PasswordTextBox.Clear(); };
                messageWindow.ShowDialog(false);
            }
            finally
            {
                LoadingWindow.Current.Hide();
                // Reset in finally so a failed request cannot leave every later check blocked.
                _onLoading = false;
            }
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing is skipped for the fixed-password tenant because its box is disabled and
            // could not be refilled.
            if (NordeTec.common.cache.TenantInfoCache.TenantInfo.Username == "demo_account")
            {
                return;
            }
            PasswordTextBox.Focus();
            PasswordTextBox.Clear();
        }

        /// <summary>
        /// Must be used instead of Window.ShowDialog: the shade is owned by the caller's owner and
        /// then becomes this window's owner, which gives DoClose its Owner.Owner chain.
        /// </summary>
        public void ShowDialog()
        {
            _shadeWindow = new ShadeWindow();
            _shadeWindow.Owner = Owner;
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            // After ShowDialog, Owner is the shade and Owner.Owner is the window passed to the
            // constructor.
            var mainWindow = this.Owner.Owner;
            if (mainWindow != null)
            {
                mainWindow.Activate();
            }
            Close();
            Owner.Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits the same way the right button does; the handler ignores the null
            // sender and arguments.
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                RightButton_Click(null, null);
            }
        }
    }
}
