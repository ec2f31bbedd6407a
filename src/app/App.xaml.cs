/*
 * Starts the WPF application as a single instance. A named mutex built from the assembly's product
 * name stops a second start. SqliteHelper is then initialised and a MAC address is fixed in the
 * parameter cache, and the app shuts down if no address can be found. On exit it closes the
 * TimeInterval singleton and disconnects ByMqttClient before the base exit runs. SetSelfStarting
 * writes or removes a Run registry value for the executable.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Threading;
using NordeTec.common;
using log4net;
using Microsoft.Win32;
using System.Threading;
using NordeTec.common.cache;

namespace NordeTec.app
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Shared logger that other classes also write through as App.log.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Kept in a field so the named mutex stays open while the application object lives; a
        /// later start that opens the same name sees createNew as false.
        /// </summary>
        private Mutex _mutex;

        public App()
        {
            bool createNew;
            AssemblyProductAttribute ap = (AssemblyProductAttribute)AssemblyProductAttribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
            // 全局的，锁名就不能重复，否则会将其他程序锁住
            this._mutex = new Mutex(false, ap.Product, out createNew);
            // This check runs before SqliteHelper.Init, so a second instance shows the message and
            // shuts down without initialising the database.
            if (!createNew)
            {
                MessageBox.Show("程序已经运行，请勿重复启动！");
                Shutdown();
                return;
            }
            SqliteHelper.Instance.Init();

            // A null result means no network interface reported a MAC, and the app shuts down.
            if (string.IsNullOrEmpty(ValidateMacAddressAndReturn()))
            {
                this.Shutdown();
            }

            // The handler only logs and leaves e.Handled false, so WPF still treats the exception
            // as unhandled.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            log.Error(e.Exception.Message);
            log.Error(e.Exception.StackTrace);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            TimeInterval.GetInstance().Close();
            ByMqttClient.Disconnect();
            base.OnExit(e);
        }

        /// <summary>
        /// Returns the MAC stored under "mac" in t_system_param. Only when none is stored does it
        /// take the first interface MAC and save it. For example, if "AA-BB" was saved on an
        /// earlier run, it is returned even if the adapters have since changed. It returns null
        /// only when no interface reports a MAC, after showing a message.
        /// </summary>
        public static string ValidateMacAddressAndReturn()
        {
            List<string> macs = SystemInfo.GetMacByNetworkInterface();
            if (macs == null || macs.Count == 0)
            {
                MessageBox.Show("检测不到mac地址！");
                return null;
            }
            string mac = ParamCacheUtils.Get("mac", "t_system_param");
            if (string.IsNullOrWhiteSpace(mac))
            {
                mac = macs[0];
                ParamCacheUtils.Set("mac", mac, "t_system_param");
            }
            return mac;
        }

        /// <summary>
        /// Opens the current user's Run key for writing and falls back to creating the machine-wide
        /// Run key if it is missing. Returns true on success; any exception is logged, the key is
        /// closed, and false is returned.
        /// </summary>
        public bool SetSelfStarting(bool started, string exeName)
        {
            RegistryKey rk = null;
            try
            {
                string exePath = System.Windows.Forms.Application.ExecutablePath;
                rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (rk == null)
                {
                    rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                }
                if (started)
                {
                    try
                    {
                        // The default -1 makes a missing value read as "-1". A stored path
                        // different from exePath is deleted and then rewritten, while a matching
                        // path is left untouched.
                        Object obj = rk.GetValue(exeName, -1);     // 判断该注册表项是否已经存在
                        if (!obj.ToString().Equals(exePath))
                        {
                            if (!obj.ToString().Equals("-1"))
                            {
                                rk.DeleteValue(exeName);
                            }
                            rk.SetValue(exeName, exePath);
                        }
                        rk.Close();
                    }
                    catch (Exception e)
                    {
                        log.Error(e.Message);
                        log.Error(e.StackTrace);
                        rk.Close();
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // DeleteValue throws when exeName is absent, so removing an entry that
                        // does not exist logs the error and returns false.
                        rk.DeleteValue(exeName);
                        rk.Close();
                    }
                    catch (Exception e)
                    {
                        log.Error(e.Message);
                        log.Error(e.StackTrace);
                        rk.Close();
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                if (rk != null)
                {
                    rk.Close();
                }
                return false;
            }
        }
    }
}
