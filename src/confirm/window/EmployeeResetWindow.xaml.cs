/*
 * Switches the active employee from a dialog. The user picks an employee from the supplied list
 * and types a password, and DoEmployeeLogin authenticates against the server on a background task.
 * If that request times out, it falls back to the password hash stored locally. On success it
 * saves the new password and permission, records a new shift if one was prepared, and writes the
 * employee into TenantInfoCache, SystemParam and the sale window. ShowDialog places a shade window
 * between the owner and this dialog, and DoClose relies on that arrangement to close both.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using log4net;
using NordeTec.common;
using NordeTec.common.cache;
using NordeTec.common.utils;
using NordeTec.employee.model;
using NordeTec.employee.service;
using NordeTec.login.model;
using NordeTec.main.window;
using NordeTec.result;
using NordeTec.sale.window;
using NordeTec.shift.model;
using NordeTec.shift.service;
using NordeTec.system.model;
using Newtonsoft.Json;
using File = System.IO.File;

namespace NordeTec.confirm.window
{
    /// <summary>
    /// EmployeeResetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EmployeeResetWindow : Window
    {
        /// <summary>
        /// 默认
        /// </summary>
        private readonly string _defaultEmployeeCode;        

        /// <summary>
        /// 遮罩层
        /// </summary>
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// 当前在线程序员工
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="employeeCode"></param>
        /// <param name="observedEmployee"></param>
        public EmployeeResetWindow(Window owner, string employeeCode, List<Employee> observedEmployee)
        {
            this.InitializeComponent();
            this.Owner = owner;
            _defaultEmployeeCode = employeeCode;
            EmployeeComboBox.ItemsSource = observedEmployee;
            // Size scales with the BasicWidth application resource; for example a value of 20
            // gives a 420 by 280 window.
            double basicFont = (double)Application.Current.Resources["BasicWidth"];
            this.Width = basicFont * 21;
            this.Height = basicFont * 14;
        }
        
        private void EmployeeResetWindow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // SelectedValue carries the employee code, which is read back as a string at login. If
            // the default code matches no listed employee, the selection stays null and the first
            // employee is chosen instead.
            EmployeeComboBox.SelectedValue = _defaultEmployeeCode;
            if (EmployeeComboBox.SelectedValue == null)
            {
                EmployeeComboBox.SelectedIndex = 0;
            }
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        private void EmployeeNameComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change of employee clears the typed password, so a password typed for one
            // employee is not carried over to another.
            PasswordBox1.Password = "";
            PasswordBox1.Focus();
        }

        private void Password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the password box runs the same path as the button; null sender and args
                // are passed because the click handler ignores them.
                ResetEmployeeButton_Click(null, null);
            }
        }
        
        private void ResetEmployeeButton_Click(object sender, RoutedEventArgs e)
        {
            DoEmployeeLogin();
        }

        /// <summary>
        /// Set while a login attempt is in progress, so repeated Enter presses or clicks during the
        /// await return early instead of starting a second request.
        /// </summary>
        private volatile bool _isOnLogin = false;

        private async void DoEmployeeLogin()
        {
            if (_isOnLogin)
                return;

            _isOnLogin = true;
            try
            {

                if (String.IsNullOrWhiteSpace(PasswordBox1.Password))
                {
                    new MessageWindow("请输入密码！", false, false, this, MessageType.Info).ShowDialog(false, true);
                    PasswordBox1.Focus();
                    return;
                }

                // The shift is prepared before the request but stored only when the server answers
                // with code "1".
                var epShift = ShiftService.MakeShift();
                var employee = (Employee)EmployeeComboBox.SelectedItem;
                var emplCode = (string)EmployeeComboBox.SelectedValue;
                string tenantPassword;
                string employeePassword;
                // For employee code "0000" the tenant password sent is the MD5 of the typed
                // password itself. For other employees the tenant password stored in SystemParam
                // is reused and only the employee password comes from the box.
                if (emplCode == "0000")
                {
                    tenantPassword = employeePassword = Md5Utils.Md5Encrypt(PasswordBox1.Password);
                }
                else
                {
                    tenantPassword = SystemParam.Get("password");
                    employeePassword = Md5Utils.Md5Encrypt(PasswordBox1.Password);
                }

                var tenantAuth = new TenantAuth
                {
                    Username = TenantInfoCache.TenantInfo.Username,
                    EmployeeCode = emplCode,
                    Password = tenantPassword,
                    EmployeePassword = employeePassword,
                    Device = "P@" + ParamCacheUtils.Get("mac", "t_system_param"),
                };

                LoadingWindow.Current.Show(this);
                // The HTTP call and the local database writes run off the UI thread. On code "1"
                // it saves the login time (the server's LoginTime, or SysTime when that is blank
                // or absent) and the tenant password. The employee row then gets the new password
                // hash plus the returned permission, with a blank permission written as an empty
                // string.
                var result = await Task.Run(() =>
                {
                    var loginResult = ByHttpClient.Post<TenantLoginRes>("/tenant/client/employee/login", tenantAuth);
                    if (loginResult.Code == "1")
                    {
                        var data = loginResult.Data;
                        SystemParam.Set("login_time", data != null && !string.IsNullOrWhiteSpace(data.LoginTime) ? data.LoginTime : loginResult.SysTime);
                        SystemParam.Set("password", tenantPassword);

                        // 维护员工密码
                        var updEmployee = new Employee { Id = employee.Id, Password = tenantAuth.EmployeePassword };
                        if (data != null)
                        {
                            if (string.IsNullOrWhiteSpace(data.Permission))
                            {
                                updEmployee.Permission = "";
                            }
                            else
                            {
                                updEmployee.Permission = data.Permission;
                            }
                        }

                        SqliteHelper.Instance.Update(updEmployee);
                    }
                    return loginResult;
                });

                LoadingWindow.Current.Hide();
                
                if (result.Code == "1")
                {
                    if (epShift != null)
                    {
                        SqliteHelper.Instance.Insert(epShift);
                        // Uploading runs as a fire-and-forget task, so the dialog goes on without
                        // waiting for it.
                        Task.Run(() =>
                        {
                            ShiftService.UploadShift();
                        });
                    }
                }
                else if (result.Code == "account_clear.000001")
                {
                    // This code makes the sale window clear its data and restart, and the employee
                    // is left unchanged.
                    SaleWindow.Current.ClearDataAndRestart();
                    return;
                }
                else if (result.Code == "RequestTimeout")
                {
                    // On a timeout the switch still goes ahead offline, but only if the MD5 of the
                    // typed password equals the hash already held for the selected employee.
                    ByHttpClient.HandleErrorMessage(result, this, false);
                    // 离线时和登录窗口一样核对本地密码
                    if (employee.Password != employeePassword)
                    {
                        PasswordBox1.Password = "";
                        new MessageWindow("密码不正确！", false, false, this, MessageType.Error).ShowDialog(false, true);
                        PasswordBox1.Focus();
                        return;
                    }
                }
                else if (result.Code == "login.000003")
                {
                    new MessageWindow("账户异常  请联系管理员登录！", false, false, this, MessageType.Info).ShowDialog(false, true);
                    PasswordBox1.Password = "";
                    PasswordBox1.Focus();
                    return;
                }
                else
                {
                    new MessageWindow(result.Message, false, false, this, MessageType.Info).ShowDialog(false, true);
                    PasswordBox1.Password = "";
                    PasswordBox1.Focus();
                    return;
                }

                // Reached only on code "1" or on a timeout with a matching local password. The
                // employee is reloaded from the database so the cache sees the password and
                // permission just written.
                TenantInfoCache.Employee = EmployeeService.SelectById(employee.Id);
                SystemParam.Set("employee_id", employee.Id);
                SystemParam.Set("employee_code", emplCode);
                SaleWindow.Current.ResetEmployeeInfo();

                DoClose();
            }
            finally
            {
                // Runs on every exit, including the early returns, so the loading window is hidden
                // and the guard flag is cleared.
                LoadingWindow.Current.Hide();
                _isOnLogin = false;
            }
        }
        
        /// <summary>
        /// Shows the dialog non-modally over a shade window. The shade takes the original owner,
        /// this window becomes owned by the shade, and clicking the shade closes both.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow();
            _shadeWindow.MouseLeftButtonUp += (sender, args) => 
            {
                DoClose();
            };
            _shadeWindow.Owner = this.Owner;
            _shadeWindow.Show();
            this.Owner = _shadeWindow;
            this.Show();
        }

        private void DoClose()
        {
            // Owner here is the shade window set in ShowDialog, so its owner is the original
            // window. That window is reactivated before this dialog and the shade are closed.
            var parentWindwo = this.Owner.Owner;
            if (parentWindwo != null)
            {
                parentWindwo.Activate();
            }
            this.Close();
            this.Owner.Close();
        }
    }
}
