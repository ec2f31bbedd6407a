/*
 * Runs the login screen of a point-of-sale client. It offers QR-code, phone-captcha,
 * username/password and per-employee login, and it switches between them by setting flags on
 * _loginModel, which the bound XAML reads. Tenant-level logins (captcha or username) call the
 * server, wipe the local SQLite data, store the device identity in SystemParam and sync, then drop
 * to employee login. QR and employee logins end in GotoHomePage, which opens SaleWindow and closes
 * this window. QR login is a polling loop: LoadQrCode gets an image and ticket, DoLoginCheck polls
 * the ticket every 2.5 seconds, and the loop stops once IsQrLogin is cleared. A reply with code
 * "upgrade.000000" goes through DealUpgrade at each server step, which opens a web page and shuts
 * the application down.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.cache;
using NordeTec.common.interval;
using NordeTec.common.utils;
using NordeTec.confirm.window;
using NordeTec.employee.model;
using NordeTec.employee.service;
using NordeTec.login.model;
using NordeTec.pending.service;
using NordeTec.print.model;
using NordeTec.result;
using NordeTec.sale.window;
using NordeTec.shift.service;
using NordeTec.system.model;
using NordeTec.sync.service;
using NordeTec.tenant.model;
using NordeTec.upgrade;

namespace NordeTec.login.window {
  /// <summary>
  /// LoginWindow.xaml 的交互逻辑
  /// </summary>
  public partial class LoginWindow {
    /// <summary>
    /// Points at the live instance from the constructor until GotoHomePage sets it to null. Public
    /// members such as UpdateTime, ClearAndShowTenantLogin and ShowUpgradeInfo marshal onto the
    /// dispatcher themselves, so they can be called through this field from any thread.
    /// </summary>
    public static LoginWindow Current;
    /// <summary>
    /// Bound once as EmployeeComboBox.ItemsSource and then changed in place with Clear and Add, so
    /// the combo box follows without rebinding. Selection is made by employee-code string through
    /// SelectedValue, for example "0000".
    /// </summary>
    private readonly ObservableCollection<Employee> _observedEmployee = new ObservableCollection<Employee>();
    /// <summary>
    /// When true, ResetEmployeeSource keeps only the 0000 employee. It is set after a login.000003
    /// reply and cleared whenever the screen returns to tenant login.
    /// </summary>
    private bool _isOnlyAdminCanLogin = false;
    /// <summary>
    /// Assigning one of its Is*Login flags is how the code switches the visible mode. The QR
    /// polling methods re-read IsQrLogin after every await, so switching modes ends the loop.
    /// </summary>
    private readonly LoginModel _loginModel = new LoginModel();
    /// <summary>
    /// Filled from the cached "mac" system parameter each time a QR code is requested. It becomes
    /// part of the device string sent with the request.
    /// </summary>
    private string _mac;
    /// <summary>
    /// Re-entry guard for LoginButton_Click, which can be reached from both the button and the
    /// Enter key in the password box.
    /// </summary>
    private volatile bool _login = false;
    private MessageWindow _messageWindow;
    /// <summary>
    /// Stops overlapping captcha requests when the button is clicked repeatedly.
    /// </summary>
    private volatile bool _retrievingCaptcha = false;
    /// <summary>
    /// Id returned by the server when a phone captcha is sent. DoCaptchaLogin refuses to submit
    /// until one has been received.
    /// </summary>
    private string _captchaId;
    /// <summary>
    /// One-second countdown that keeps the captcha button disabled. Any earlier timer is stopped
    /// before a new one replaces it.
    /// </summary>
    private DispatcherTimer _timer;

    public LoginWindow() {
      InitializeComponent();
      var width = SystemParameters.PrimaryScreenWidth;
      var height = SystemParameters.PrimaryScreenHeight;
      // The window takes 64% of the screen width at a 3:2 ratio. Example on 1920x1080: width
      // 1228.8, height 819.2, which is under 0.9*1080 = 972, so it is kept. On 2560x1080: width
      // 1638.4, height 1092.3, which is over 972, so the height is clamped to 972 and the width
      // becomes 1458.
      this.Width = width * 0.64;
      this.Height = this.Width * 2 / 3;
      if (this.Height > height * 0.9) {
        this.Height = height * 0.9;
        this.Width = this.Height * 3 / 2;
      }

      // Centers the window on the primary screen using the final size.
      Left = (width - this.Width) / 2;
      Top = (height - this.Height) / 2;
      // The background is decoded at the window's own pixel size rather than full resolution.
      // Freeze makes the bitmap immutable so the brush can be shared.
      var bi = new BitmapImage();
      bi.BeginInit();
      bi.UriSource = new Uri("pack://application:,,,/Resources/background/1920/login.jpg");
      bi.DecodePixelWidth = (int) this.Width;
      bi.DecodePixelHeight = (int) this.Height;
      bi.EndInit();
      bi.Freeze();
      Background = new ImageBrush(bi);
      Current = this;
      // Marks the login screen as active. GotoHomePage sets this back to false.
      ClearUtils.IsLoginWindowOn = true;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
      // ShowLoading and every LoadingWindow.Current.Hide call below dereference this instance, so
      // it must exist before any login path runs.
      if (LoadingWindow.Current == null) {
        new LoadingWindow();
      }

      // Started before any login so that DoEmployeeLogin's local-clock fallback for the login time
      // has a running source.
      TimeInterval.GetInstance().Start();
      MainPanel.DataContext = _loginModel;
      // Subscribed here and removed in GotoHomePage, so messages stop reaching this window once
      // the sale screen takes over.
      ByMqttClient.MessageDealer += MqttMsgReceived;
      EmployeeComboBox.ItemsSource = _observedEmployee;
      // Cached tenant info means a tenant is already signed in on this device, so the
      // employee-level modes are offered. Otherwise the screen starts with tenant login by phone
      // captcha.
      if (TenantInfoCache.TenantInfo != null) {
        _loginModel.IsQrLogin = true;
        ResetEmployeeSource();
        ShiftService.SaveLastShift();
        // Connects to MQTT with the tenant id on a pool thread so a slow broker does not block
        // loading.
        Task.Run(() => { ByMqttClient.Connect(Convert.ToString(TenantInfoCache.TenantInfo.TenantId)); });
        // For this fixed username the password is prefilled and the inputs are locked. QR login is
        // skipped; QrCodeLogin_Click refuses it for the same username.
        if (string.Equals(TenantInfoCache.TenantInfo.Username, "demo123456")) {
          _loginModel.IsEmployeeLogin = true;
          PasswordTextBox.Password = "123456";
          PasswordTextBox.IsEnabled = false;
          EmployeeComboBox.IsEnabled = false;
          LoginButton.Focus();
        } else {
          QrCodeLogin_Click(null, null);
        }
      } else {
        _loginModel.IsCaptchaLogin = true;
        MobilePhoneTextBox.Focus();
      }

      // Runs on every load. It publishes the screen-derived sizes before the sale window needs
      // them.
      CalculateFontSize();
    }

    /// <summary>
    /// Fetches a QR image and ticket on a pool thread, then starts polling. After the await it
    /// checks IsQrLogin again, so a reply that arrives after the user has switched mode is dropped.
    /// A null reply ends the loop with no retry.
    /// </summary>
    private async void LoadQrCode() {
      if (_loginModel.IsQrLogin) {
        _mac = ParamCacheUtils.Get("mac", "t_system_param");
        var queryParam = "&tenantType=6&device=P@" + _mac + "&username=" +
                       TenantInfoCache.TenantInfo.Username;
        var res =
          await Task.Run(() => ByHttpClient.GetWithoutToken<ClientLoginInfo>(
            ByHttpClient.MakeClientLoginUrl("/tenant/login/qrcode?size=400" + queryParam), null
          ));
        if (_loginModel.IsQrLogin && res != null) {
          if (res.Code == "1") {
            // A success code with no ticket or no image cannot be polled, so the method falls back
            // to password login.
            if (res.Data == null || string.IsNullOrWhiteSpace(res.Data.Ticket) || string.IsNullOrWhiteSpace(res.Data.ImageBase64)) {
              new MessageWindow("请使用密码登录！", false, false, this).ShowDialog();
              PasswordLogin_Click(null, null);
              return;
            }

            var base64 = res.Data.ImageBase64;
            // Strips a data-URI prefix such as "data:image/png;base64," by cutting after the first
            // comma. With no comma, IndexOf returns -1 and Substring(0) keeps the whole string.
            var p = base64.Substring(base64.IndexOf(",") + 1);
            var buffer = Convert.FromBase64String(p);
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = new MemoryStream(buffer);
            bi.EndInit();
            LoginQrCodeImage.Source = bi;
            // Starts the polling loop with the ticket that belongs to the image just shown.
            DoLoginCheck(res.Data.Ticket);
            return;
          } else {
            // Any non-success code other than an upgrade is treated as transient.
            if (DealUpgrade(new Result<object> {Code = res.Code, Message = res.Message, Others = res.Others})) {
              return;
            }

            // Waits 2.5 seconds on a pool thread and then asks for a fresh code. The recursive
            // call returns at its own first await, so the call stack does not grow between
            // retries.
            await Task.Run(() => { Thread.Sleep(2500); });
            LoadQrCode();
          }
        }
      }
    }

    /// <summary>
    /// Polls once whether the ticket has been scanned and confirmed. When QR mode is already off,
    /// res stays null, and the return after the await leaves before res is ever dereferenced.
    /// </summary>
    private async void DoLoginCheck(string ticket) {
      Func<Result<ClientLoginInfo>> func = null;
      var queryParam = "?ticket=" + ticket;
      Result<ClientLoginInfo> res = null;
      if (_loginModel.IsQrLogin) {
        func = () => ByHttpClient.GetWithoutToken<ClientLoginInfo>(
          ByHttpClient.MakeClientLoginUrl("/tenant/qrcode/login/check" + queryParam), null
        );
        res = await Task.Run(func);
      }

      if (!_loginModel.IsQrLogin) return;
      if (res.Code == "1") {
        var clientLoginInfo = res.Data;
        //未绑定
        if (clientLoginInfo == null || clientLoginInfo.LoginState == null) {
          new MessageWindow("请使用密码登录！", false, false, this).ShowDialog();
          PasswordLogin_Click(null, null);
          return;
        }

        //已清空
        if (clientLoginInfo.LoginState == 9) {
          // An account reported as cleared stops background work and resets the screen to tenant
          // login.
          new MessageWindow("账户已清空  请重新登录！", false, false, this).ShowDialog(false);
          ClearUtils.StopAll();
          GotoTenantLogin();
          return;
        }

        //已扫描完成
        if (clientLoginInfo.LoginState == 1) {
          // A confirmed scan is only usable with an employee id, a token and a login time. Each is
          // consumed by DoEmployeeLoginFromClient.
          if (string.IsNullOrWhiteSpace(clientLoginInfo.EmployeeId)
              || string.IsNullOrWhiteSpace(clientLoginInfo.Token) || string.IsNullOrWhiteSpace(clientLoginInfo.LoginTime)
          ) {
            new MessageWindow("请使用密码登录！", false, false, this).ShowDialog();
            PasswordLogin_Click(null, null);
            return;
          }

          DoEmployeeLoginFromClient(clientLoginInfo);
        }
        //未扫描
        else if (clientLoginInfo.LoginState == 2) {
          // This state reloads a whole new code and ticket rather than re-polling the current
          // ticket.
          LoadQrCode();
        }
        //已扫描
        else if (clientLoginInfo.LoginState == 3) {
          // This state keeps the same ticket and polls it again after the delay.
          WaitAndRedoLoginCheck(ticket);
        } else {
          new MessageWindow("请使用密码登录！", false, false, this).ShowDialog();
          PasswordLogin_Click(null, null);
        }
      } else {
        if (DealUpgrade(new Result<object> {Code = res.Code, Message = res.Message, Others = res.Others})) {
          return;
        }

        // A failed check that is not an upgrade is retried on the same ticket.
        WaitAndRedoLoginCheck(ticket);
      }
    }

    /// <summary>
    /// Completes a QR login. It installs the scanned session's token first, so the sync that
    /// follows runs under that session. The background task returns a status code rather than an
    /// id: 1 means ready, 2 means the sync failed or the employee is missing locally, and 5 means
    /// the account was cleared.
    /// </summary>
    private async void DoEmployeeLoginFromClient(ClientLoginInfo clientLoginInfo) {
      try {
        var loginTime = clientLoginInfo.LoginTime;
        ShowLoading();
        ByHttpClient.ResetToken(clientLoginInfo.Token);
        var longShiftId = await Task.Run(() => {
          var rs = SyncService.DoSync(false);
          if (rs == 0) {
            return 2;
          }

          // A sync result of 2 marks a cleared account. Background work is stopped here on the
          // pool thread, and the UI is reset after the await.
          if (rs == 2) {
            ClearUtils.StopAll();
            return 5;
          }

          var employee = EmployeeService.SelectById(clientLoginInfo.EmployeeId);
          if (employee == null) {
            return 2;
          }

          // The permission from the QR reply replaces the one stored locally before the employee
          // is cached as the current user.
          employee.Permission = clientLoginInfo.Permission;
          TenantInfoCache.Employee = employee;
          SystemParam.Set("employee_id", employee.Id);
          SystemParam.Set("employee_code", employee.EmployeeCode);
          SystemParam.Set("login_time", loginTime);
          return 1;
        });
        LoadingWindow.Current.Hide();
        if (longShiftId == 5) {
          // Returns to captcha login with every input emptied. StopAll already ran inside the
          // task.
          new MessageWindow("账户已清空  请重新登录！", false, false, this).ShowDialog();
          MobilePhoneTextBox.Text = "";
          PasswordTextBox.Password = "";
          UsernameTextBox.Text = "";
          CaptchaTextBox.Text = "";
          _isOnlyAdminCanLogin = false;
          _loginModel.IsCaptchaLogin = true;
          MobilePhoneTextBox.Focus();
          return;
        } else if (longShiftId == 2) {
          new MessageWindow("登录失败  请稍后重试！", false, false, this).ShowDialog();
          // A failed login shows a fresh QR code instead of leaving a ticket that has already been
          // used.
          LoadQrCode();
          return;
        }

        // Reconnects MQTT without a tenant id and opens the sale screen using the server's login
        // time.
        Task.Run(() => { ByMqttClient.Connect(null); });
        GotoHomePage(loginTime);
      } finally {
        LoadingWindow.Current.Hide();
      }
    }

    /// <summary>
    /// Delays 2.5 seconds before the next poll. IsQrLogin is checked both before and after the
    /// delay, so leaving QR mode during the wait ends the loop.
    /// </summary>
    private async void WaitAndRedoLoginCheck(string ticket) {
      if (_loginModel.IsQrLogin) {
        await Task.Run(() => { Thread.Sleep(2500); });
        if (_loginModel.IsQrLogin) {
          DoLoginCheck(ticket);
        }
      }
    }

    /// <summary>
    /// Sends the click to the active mode's handler. QR mode has no branch here, so Enter does
    /// nothing while a QR code is shown.
    /// </summary>
    private void LoginButton_Click(object sender, RoutedEventArgs e) {
      try {
        if (_login) {
          return;
        }

        _login = true;
        if (_loginModel.IsCaptchaLogin) {
          DoCaptchaLogin(null);
        } else if (_loginModel.IsUsernameLogin) {
          DoUsernameLogin();
        } else if (_loginModel.IsEmployeeLogin) {
          DoEmployeeLogin();
        }
      } finally {
        _login = false;
      }
    }

    /// <summary>
    /// Runs tenant login by phone captcha. The password is null when the button is used and
    /// non-null when SetPasswordWindow calls back after a login.100001 reply. The outer finally
    /// always calls DealTenantLogin. On any validation return result is still null, which
    /// DealTenantLogin ignores.
    /// </summary>
    private async void DoCaptchaLogin(string password) {
      Result<TenantLoginRes> result = null;
      var mobilePhone = MobilePhoneTextBox.Text;
      try {
        if (string.IsNullOrWhiteSpace(mobilePhone)) {
          new MessageWindow("请输入手机号！", false, false, this).ShowDialog();
          MobilePhoneTextBox.Focus();
          return;
        }

        if (!InputCheck.MobilePhoneCheck(mobilePhone)) {
          new MessageWindow("请输入正确的手机号！", false, false, this).ShowDialog();
          MobilePhoneTextBox.Focus();
          return;
        }

        if (string.IsNullOrWhiteSpace(CaptchaTextBox.Text)) {
          new MessageWindow("请输入验证码！", false, false, this).ShowDialog();
          CaptchaTextBox.Focus();
          return;
        }

        // Captchas shorter than four characters are rejected locally without a request.
        if (CaptchaTextBox.Text.Length < 4) {
          new MessageWindow("验证码错误！", false, false, this).ShowDialog();
          CaptchaTextBox.Focus();
          return;
        }

        // Without an id from RetrieveCaptcha_OnClick, the server cannot match the typed captcha,
        // so no request is sent.
        if (string.IsNullOrWhiteSpace(_captchaId)) {
          new MessageWindow("验证码错误！", false, false, this).ShowDialog();
          return;
        }
        try {
          ShowLoading();
          var mac = SystemParam.Get("mac");
          var tenantAuth = new TenantAuth {MobilePhone = MobilePhoneTextBox.Text.Trim(), CaptchaId = _captchaId, Captcha = CaptchaTextBox.Text.Trim(), Device = "P@" + mac};
          if (!string.IsNullOrWhiteSpace(password)) {
            tenantAuth.Password = password;
          }
          // The post and DealTenantLoginRes, which wipes the database and syncs, both run off the
          // UI thread.
          result = await Task.Run(() => {
            var r = ByHttpClient.Post<TenantLoginRes>("/tenant/client/captcha/login", tenantAuth, null, false);
            return DealTenantLoginRes(r, null, mac);
          });
        } finally {
          LoadingWindow.Current.Hide();
        }
      } finally {
        DealTenantLogin(result);
      }
    }

    /// <summary>
    /// Runs tenant login by username. The password is MD5-hashed before it is sent, and the same
    /// hash is passed to DealTenantLoginRes so it is stored for later employee logins.
    /// </summary>
    private async void DoUsernameLogin() {
      Result<TenantLoginRes> result = null;
      if (string.IsNullOrWhiteSpace(UsernameTextBox.Text)) {
        new MessageWindow("请输入账号！", false, false, this).ShowDialog();
        UsernameTextBox.Focus();
        return;
      }

      if (string.IsNullOrWhiteSpace(PasswordTextBox.Password)) {
        new MessageWindow("请输入密码！", false, false, this).ShowDialog();
        PasswordTextBox.Focus();
        return;
      }

      try {
        ShowLoading();
        var mac = SystemParam.Get("mac");
        var tenantAuth = new TenantAuth {Username = (UsernameTextBox.Text), Password = Md5Utils.Md5Encrypt(PasswordTextBox.Password), Device = "P@" + mac};
        result = await Task.Run(() => {
          var r = ByHttpClient.Post<TenantLoginRes>("/tenant/client/login", tenantAuth, null, false);
          return DealTenantLoginRes(r, tenantAuth.Password, mac);
        });
        // Hides the loading overlay before DealTenantLogin may open dialogs. The finally repeats
        // the hide for the exception path.
        LoadingWindow.Current.Hide();
        DealTenantLogin(result);
      } finally {
        LoadingWindow.Current.Hide();
      }
    }

    /// <summary>
    /// Runs on a pool thread inside the callers' Task.Run, so it touches no UI. Replies without "1"
    /// pass through unchanged. A success reply without an OpenId or DeviceCode is rewritten to code
    /// "0" with a message, so callers treat it as a failure.
    /// </summary>
    private Result<TenantLoginRes> DealTenantLoginRes(Result<TenantLoginRes> res, string password, string mac) {
      if (res.Code != "1") {
        return res;
      }

      var data = res.Data;
      if (data == null || string.IsNullOrWhiteSpace(data.OpenId) || string.IsNullOrWhiteSpace(data.DeviceCode)) {
        res.Code = "0";
        res.Message = "缺少返回信息\r\n请联系管理员！";
        return res;
      }

      // Every local row and cached parameter is dropped before the new tenant's identity is
      // written. The mac was read by the caller before this wipe, which is why it is written back
      // here.
      SqliteHelper.Instance.DropAllData();
      ParamCacheUtils.Clear();
      SystemParam.Set("mac", mac);
      SystemParam.Set("tenant_open_id", data.OpenId);
      SystemParam.Set("device_code", data.DeviceCode);
      var syncRes = SyncService.DoSync(false);
      // A sync result of 0 becomes code "5". DealTenantLogin then shows the message and clears the
      // password box.
      if (syncRes == 0) {
        return new Result<TenantLoginRes> {Code = "5", Message = "同步数据失败  请稍后重试！"};
      }

      SystemParam.Set("username", TenantInfoCache.TenantInfo.Username);
      // The username path stores the hashed password it sent. The captcha path has none, so the
      // 0000 employee's stored password is saved instead. DoEmployeeLogin later reads this back as
      // the tenant password.
      if (!string.IsNullOrWhiteSpace(password)) {
        SystemParam.Set("password", password);
      } else {
        var employee = EmployeeService.SelectEmployeeByCode("0000");
        SystemParam.Set("password", employee.Password);
      }
      return res;
    }

    /// <summary>
    /// Returns true only for the upgrade code, and it still returns true when opening the page
    /// throws, because that error is only logged. An appPath entry replaces the default page only
    /// when IsWebUrl accepts it.
    /// </summary>
    private bool DealUpgrade(Result<object> result) {
      if (result != null && result.Code == "upgrade.000000") {
        var message = result.Message;
        if (string.IsNullOrWhiteSpace(message)) message = "发现新版本，请升级！";
        new MessageWindow(message, false, false, this).ShowDialog();
        try {
          var p = "https://www.pos-vendor.example";
          if (result.Others != null) {
            if (result.Others.ContainsKey("appPath")) {
              p = result.Others["appPath"] as string;
              if (p == null || !IsWebUrl(p)) {
                p = (string) "https://www.pos-vendor.example";
              }
            }
          }
          Process.Start(p);
          // The closing handler is detached first. Otherwise LoginWindow_OnClosing would cancel
          // the close and ask for confirmation.
          Closing -= LoginWindow_OnClosing;
          DoClose();
        } catch (Exception e) {
          App.log.Error(e.Message);
          App.log.Error(e.StackTrace);
        }
        return true;
      } else {
        return false;
      }
    }

    private static bool IsWebUrl(string s) {
      Uri uri;
      return Uri.TryCreate(s, UriKind.Absolute, out uri)
             && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    /// <summary>
    /// Applies the result of a tenant login on the UI thread. A null result means validation
    /// already showed a message, so nothing happens.
    /// </summary>
    private void DealTenantLogin(Result<TenantLoginRes> result) {
      if (result == null) return;
      if (result.Code != "1") {
        if (DealUpgrade(new Result<object> {Code = result.Code, Message = result.Message, Others = result.Others})) {
          return;
        }

        if (result.Code == "login.100001") {
          // This code opens SetPasswordWindow, whose callback retries captcha login with the
          // chosen password.
          new SetPasswordWindow(this, (p) => DoCaptchaLogin(p)).ShowDialog();
        } else {
          new MessageWindow(result.Message, false, false, this).ShowDialog();
          if (result.Code == "login.100000") {
            _loginModel.IsCaptchaLogin = true;
            MobilePhoneTextBox.Focus();
          } else {
            PasswordTextBox.Password = "";
            PasswordTextBox.Focus();
          }
        }
      } else {
        // On success the list is reloaded for the new tenant. The 0000 selection set next
        // overrides ResetEmployeeSource's choice of the last employee.
        ResetEmployeeSource();
        PasswordTextBox.Password = "";
        EmployeeComboBox.SelectedValue = "0000";
        PasswordTextBox.Focus();
        _loginModel.IsEmployeeLogin = true;
        if (string.Equals(TenantInfoCache.TenantInfo.Username, "demo123456")) {
          PasswordTextBox.Password = "123456";
          EmployeeComboBox.IsEnabled = false;
          PasswordTextBox.IsEnabled = false;
          LoginButton.Focus();
        }

        // The tenant session is posted to /tenant/logout and MQTT reconnects, both without waiting
        // for a response.
        Task.Run(() => {
          ByHttpClient.SendWithoutResponse("/tenant/logout", null, "POST");
          ByMqttClient.Connect(null);
        });
      }
    }

    /// <summary>
    /// Places the loading window exactly over this one and shows it owned by this window.
    /// </summary>
    private void ShowLoading() {
      LoadingWindow.Current.WindowState = WindowState.Normal;
      LoadingWindow.Current.Left = Left;
      LoadingWindow.Current.Top = Top;
      LoadingWindow.Current.Width = this.Width;
      LoadingWindow.Current.Height = this.Height;
      LoadingWindow.Current.Show(this);
    }

    /// <summary>
    /// Runs employee login against the stored tenant account. login_time is cleared first so a
    /// failed attempt leaves no stale value. For employee 0000 the typed password hash serves as
    /// both tenant and employee password. Other employees reuse the stored tenant password, or the
    /// 0000 employee's stored hash when none is saved.
    /// </summary>
    private async void DoEmployeeLogin() {
      if (string.IsNullOrWhiteSpace(PasswordTextBox.Password)) {
        new MessageWindow("请输入密码！", false, false, this).ShowDialog();
        PasswordTextBox.Focus();
        return;
      }

      SystemParam.Set("login_time", "");
      var employee = (Employee) EmployeeComboBox.SelectedItem;
      var employeeCode = (string) EmployeeComboBox.SelectedValue;
      string employeePassword;
      string tenantPassword;
      if ("0000".Equals(employeeCode)) {
        tenantPassword = employeePassword = Md5Utils.Md5Encrypt(PasswordTextBox.Password);
      } else {
        tenantPassword = SystemParam.Get("password");
        if (string.IsNullOrWhiteSpace(tenantPassword)) {
          tenantPassword = EmployeeService.SelectEmployeeByCode("0000").Password;
        }
        employeePassword = Md5Utils.Md5Encrypt(PasswordTextBox.Password);
      }
      var tenantAuth = new TenantAuth {Username = SystemParam.Get("username"), Password = tenantPassword, EmployeeCode = employeeCode, EmployeePassword = employeePassword, Device = "P@" + ParamCacheUtils.Get("mac", "t_system_param")};
      Result<TenantLoginRes> result = null;
      try {
        ShowLoading();
        result = await Task.Run(() => {
          var r = ByHttpClient.Post<TenantLoginRes>("/tenant/client/employee/login", tenantAuth, null, false);
          var flag = false;
          // On success the server's login time, or else its SysTime, is stored. The employee row
          // is updated with the new hash, and the permission becomes an empty string when the
          // reply carries none. When data is null the permission is left unset.
          if (r.Code == "1") {
            var data = r.Data;
            SystemParam.Set("login_time", data != null && !string.IsNullOrWhiteSpace(data.LoginTime) ? data.LoginTime : r.SysTime);
            SystemParam.Set("password", tenantPassword);
            var emp = new Employee {Id = employee.Id, Password = tenantAuth.EmployeePassword};
            if (data != null) {
              if (string.IsNullOrWhiteSpace(data.Permission)) {
                emp.Permission = "";
              } else {
                emp.Permission = data.Permission;
              }
            }
            SqliteHelper.Instance.Update(emp);
            flag = true;
          } else if (r.Code == "RequestTimeout") {
            if (employee.Password == tenantAuth.EmployeePassword) {
              flag = true;
            }
          }

          // A sync result of 2 after an accepted login means the account was cleared. It is
          // reported as code "5", which is handled like account_clear.000001 below.
          if (flag) {
            var syncRes = SyncService.DoSync(false);
            if (syncRes == 2) {
              ClearUtils.StopAll();
              r.Code = "5";
            }
          }
          return r;
        });
        LoadingWindow.Current.Hide();
        var dealed = DealUpgrade(new Result<object> {Code = result.Code, Message = result.Message, Others = result.Others});
        if (dealed) {
          return;
        }

        if (result.Code == "account_clear.000001") {
          ClearUtils.StopAll();
          GotoTenantLogin();
          new MessageWindow("账户已清空  请重新登录！", false, false, this).ShowDialog();
          return;
        }

        // A timed-out login with a matching hash falls through to the home page. A mismatch is
        // reported as a wrong password.
        if (result.Code == "RequestTimeout") {
          if (employee.Password != tenantAuth.EmployeePassword) {
            PasswordTextBox.Password = "";
            new MessageWindow("密码不正确！", false, false, this).ShowDialog();
            PasswordTextBox.Focus();
            return;
          }
        } else if (result.Code == "login.000003") {
          new MessageWindow("账户异常  请联系管理员登录！", false, false, this).ShowDialog();
          _isOnlyAdminCanLogin = true;
          Employee e = null;
          foreach (var employ in _observedEmployee) {
            if (employ.EmployeeCode == "0000") {
              e = employ;
              break;
            }
          }

          _observedEmployee.Clear();
          _observedEmployee.Add(e);
          EmployeeComboBox.SelectedValue = "0000";
          PasswordTextBox.Password = "";
          PasswordTextBox.Focus();
          return;
        } else if (result.Code == "5") {
          ClearUtils.StopAll();
          GotoTenantLogin();
          new MessageWindow("账户已清空  请重新登录！", false, false, this).ShowDialog();
          return;
        } else if (result.Code != "1") {
          PasswordTextBox.Password = "";
          new MessageWindow(result.Message, false, false, this).ShowDialog();
          PasswordTextBox.Focus();
          return;
        }

        // The employee is reloaded from the database so the permission written during login is
        // included.
        SystemParam.Set("employee_id", employee.Id);
        SystemParam.Set("employee_code", employeeCode);
        TenantInfoCache.Employee = EmployeeService.SelectById(employee.Id);
        // GotoHomePage parses this string with DateTime.Parse. Both the server's SysTime and the
        // local fallback format must therefore be parseable.
        GotoHomePage(result.SysTime ?? TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss"));
      } finally {
        LoadingWindow.Current.Hide();
      }
    }

    /// <summary>
    /// Opens the sale screen and closes this one. Current, the MQTT subscription and the closing
    /// handler are removed first, so Close is not cancelled and no late message reaches this
    /// window. Clean-up and the start of periodic sync run afterwards on pool threads.
    /// </summary>
    private void GotoHomePage(string loginTime) {
      new SaleWindow().Show();
      ClearUtils.IsLoginWindowOn = false;
      Current = null;
      ByMqttClient.MessageDealer -= MqttMsgReceived;
      Closing -= LoginWindow_OnClosing;
      Close();
      Task.Run(() => { ExportUtils.RemoveExpired(DateTime.Parse(loginTime)); });
      Task.Run(() => {
        SyncService.StartInterval();
        ShiftService.UploadShift();
        PrintConfig.Set("last_print_document_type", "");
        PendingSaleService.DeleteUnnecessaryPendingSale();
        noticeorder.service.NoticeOrderService.DeleteDeal();
      });
    }

    /// <summary>
    /// Resets every input and the admin-only restriction, then shows phone-captcha tenant login.
    /// </summary>
    private void GotoTenantLogin() {
      MobilePhoneTextBox.Text = "";
      CaptchaTextBox.Text = "";
      UsernameTextBox.Text = "";
      PasswordTextBox.Password = "";
      _isOnlyAdminCanLogin = false;
      _loginModel.IsCaptchaLogin = true;
      MobilePhoneTextBox.Focus();
    }

    /// <summary>
    /// Rebuilds the employee list. If the tenant config disallows employee login, or admin-only
    /// mode is on, only the first 0000 employee is kept; otherwise every employee with EnableFlag 1
    /// is listed. The last logged-in code is reselected. If that code is not listed, for example a
    /// now-disabled "0012", SelectedValue stays null and 0000 is chosen.
    /// </summary>
    private void ResetEmployeeSource() {
      _observedEmployee.Clear();
      var list = EmployeeService.SelectAllEmployee();
      if (!TenantConfig.AllowEmployeeLogin() || _isOnlyAdminCanLogin) {
        foreach (var employee in list) {
          if (employee.EmployeeCode == "0000") {
            _observedEmployee.Add(employee);
            break;
          }
        }
      } else {
        foreach (var employee in list) {
          if (employee.EnableFlag == 1) {
            _observedEmployee.Add(employee);
          }
        }
      }
      var employeeCode = SystemParam.Get("employee_code");
      EmployeeComboBox.SelectedValue = employeeCode;
      if (EmployeeComboBox.SelectedValue == null) {
        EmployeeComboBox.SelectedValue = "0000";
      }
      PasswordTextBox.Focus();
    }

    private void Close_Click(object sender, RoutedEventArgs e) {
      ShowConfirmShutDownDialog();
    }

    /// <summary>
    /// Enter in the password box behaves like the login button.
    /// </summary>
    private void Password_KeyDown(object sender, KeyEventArgs e) {
      if (e.Key == Key.Return) {
        LoginButton_Click(null, null);
      }
    }

    /// <summary>
    /// Uses Dispatcher.Invoke so it can be called from a background thread. It stops background
    /// work, resets to tenant login and then reports that the account was cleared.
    /// </summary>
    public void ClearAndShowTenantLogin() {
      this.Dispatcher.Invoke(() => {
        ClearUtils.StopAll();
        GotoTenantLogin();
        new MessageWindow("账户已清空  请重新登录！", false, false, this).ShowDialog(true, true);
      });
    }

    /// <summary>
    /// Only "employee" and "tenantconfig" keys, compared case-insensitively, reload the list. Other
    /// keys and null payloads are ignored. The reload is marshalled because it changes the bound
    /// collection.
    /// </summary>
    private void MqttMsgReceived(string key, object o) {
      if (string.IsNullOrWhiteSpace(key) || o == null) return;
      this.Dispatcher.Invoke(() => {
        if ("employee".ToLower() == key.ToLower() || "tenantconfig".ToLower() == key.ToLower()) {
          ResetEmployeeSource();
        }
      });
    }

    private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e) {
      DragMove();
    }

    /// <summary>
    /// Every close request is cancelled here. The window really closes only through DoClose, after
    /// a path has detached this handler. A second close attempt while the confirmation dialog is
    /// showing is ignored.
    /// </summary>
    private void LoginWindow_OnClosing(object sender, CancelEventArgs e) {
      e.Cancel = true;
      if (_messageWindow != null && _messageWindow.IsVisible) {
        return;
      }

      try {
        ShowConfirmShutDownDialog();
      } catch (Exception) {
        //ignored
      }
    }

    /// <summary>
    /// The dialog is kept in _messageWindow so LoginWindow_OnClosing can tell it is already open.
    /// </summary>
    private void ShowConfirmShutDownDialog() {
      _messageWindow = new MessageWindow("您确定要关闭应用吗？", true, true, this, MessageType.Choice);
      _messageWindow.ConfirmButtonClick += () => {
        Closing -= LoginWindow_OnClosing;
        DoClose();
      };
      _messageWindow.ShowDialog();
    }

    private void DoClose() {
      // BeginInvoke queues the close until the current handler and any dialog have unwound, then
      // ends the whole application.
      this.Dispatcher.BeginInvoke(new Action(() => {
        base.Close();
        Application.Current.Shutdown();
      }));
    }

    /// <summary>
    /// Hides Window.Show without overriding it. Only calls through a LoginWindow reference clear
    /// the inputs; calls through a Window reference skip the clearing.
    /// </summary>
    public new void Show() {
      UsernameTextBox.Text = "";
      PasswordTextBox.Password = "";
      MobilePhoneTextBox.Text = "";
      CaptchaTextBox.Text = "";
      base.Show();
    }

    /// <summary>
    /// Loads the configured window background, defaulting to A1, with decode size capped at
    /// 1920x1080. Any exception while building it falls back to A1. It then derives every shared
    /// size from one cell width.
    /// </summary>
    private void CalculateFontSize() {
      var windowBackground = SystemParam.Get("window_background");
      if (string.IsNullOrWhiteSpace(windowBackground)) windowBackground = "A1";
      BitmapImage image;
      ImageBrush bi;
      try {
        image = new BitmapImage();
        image.BeginInit();
        image.UriSource = new Uri("pack://application:,,,/Resources/background/1920/" + windowBackground + ".jpg");
        image.DecodePixelWidth = (int) (SystemParameters.PrimaryScreenWidth > 1920 ? 1920 : SystemParameters.PrimaryScreenWidth);
        image.DecodePixelHeight = (int) (SystemParameters.PrimaryScreenHeight > 1080 ? 1080 : SystemParameters.PrimaryScreenHeight);
        image.EndInit();
        image.Freeze();
        bi = new ImageBrush(image);
        // The Remove before each Add is required. ResourceDictionary.Add throws on a duplicate
        // key, and this method runs on every Loaded event.
        Application.Current.Resources.Remove("WindowBackgroundImage");
        Application.Current.Resources.Add("WindowBackgroundImage", bi);
      } catch {
        image = new BitmapImage();
        image.BeginInit();
        image.UriSource = new Uri("pack://application:,,,/Resources/background/1920/A1.jpg", UriKind.RelativeOrAbsolute);
        image.DecodePixelWidth = (int) (SystemParameters.PrimaryScreenWidth > 1920 ? 1920 : SystemParameters.PrimaryScreenWidth);
        image.DecodePixelHeight = (int) (SystemParameters.PrimaryScreenHeight > 1080 ? 1080 : SystemParameters.PrimaryScreenHeight);
        image.EndInit();
        image.Freeze();
        bi = new ImageBrush(image);
        Application.Current.Resources.Remove("WindowBackgroundImage");
        Application.Current.Resources.Add("WindowBackgroundImage", bi);
      }

      var width = SystemParameters.PrimaryScreenWidth;
      // cellWidth is floor(screenWidth / 90). On 1920 pixels that is floor(21.33) = 21, giving
      // HeaderHeight 63, LoginHeaderHeight 105, LFontSize15 36 and SFontSize3 14. On 1366 pixels
      // it is 15.
      var cellWidth = Math.Floor(width / 12 / 3 * 2 / 5);
      var headerHeight = cellWidth * 3;
      var loginHeaderHeight = cellWidth * 5;
      // Full screen height minus the header. On 1920x1080 this is 1080 - 63 = 1017, so
      // MainMenuControlHeight below is about 72.6.
      var windowContentHeight = SystemParameters.PrimaryScreenHeight - headerHeight;
      Application.Current.Resources.Remove("HeaderHeight");
      Application.Current.Resources.Add("HeaderHeight", headerHeight);
      Application.Current.Resources.Remove("LoginHeaderHeight");
      Application.Current.Resources.Add("LoginHeaderHeight", loginHeaderHeight);
      Application.Current.Resources.Remove("BasicFontSize");
      Application.Current.Resources.Add("BasicFontSize", cellWidth);
      Application.Current.Resources.Remove("LFontSize15");
      Application.Current.Resources.Add("LFontSize15", cellWidth + 15);
      Application.Current.Resources.Remove("LFontSize10");
      Application.Current.Resources.Add("LFontSize10", cellWidth + 10);
      Application.Current.Resources.Remove("LFontSize6");
      Application.Current.Resources.Add("LFontSize6", cellWidth + 6);
      Application.Current.Resources.Remove("LFontSize5");
      Application.Current.Resources.Add("LFontSize5", cellWidth + 5);
      Application.Current.Resources.Remove("LFontSize4");
      Application.Current.Resources.Add("LFontSize4", cellWidth + 4);
      Application.Current.Resources.Remove("LFontSize3");
      Application.Current.Resources.Add("LFontSize3", cellWidth + 3);
      Application.Current.Resources.Remove("LFontSize2");
      Application.Current.Resources.Add("LFontSize2", cellWidth + 2);
      Application.Current.Resources.Remove("LFontSize1P5");
      Application.Current.Resources.Add("LFontSize1P5", cellWidth + 1.5);
      Application.Current.Resources.Remove("LFontSize1");
      Application.Current.Resources.Add("LFontSize1", cellWidth + 1);
      Application.Current.Resources.Remove("SFontSize9");
      Application.Current.Resources.Add("SFontSize9", cellWidth - 1);
      Application.Current.Resources.Remove("SFontSize8");
      Application.Current.Resources.Add("SFontSize8", cellWidth - 2);
      Application.Current.Resources.Remove("SFontSize7");
      Application.Current.Resources.Add("SFontSize7", cellWidth - 3);
      Application.Current.Resources.Remove("SFontSize6");
      Application.Current.Resources.Add("SFontSize6", cellWidth - 4);
      Application.Current.Resources.Remove("SFontSize5");
      Application.Current.Resources.Add("SFontSize5", cellWidth - 5);
      Application.Current.Resources.Remove("SFontSize4");
      Application.Current.Resources.Add("SFontSize4", cellWidth - 6);
      Application.Current.Resources.Remove("SFontSize3");
      Application.Current.Resources.Add("SFontSize3", cellWidth - 7);
      Application.Current.Resources.Remove("WindowContentHeight");
      Application.Current.Resources.Add("WindowContentHeight", windowContentHeight);
      Application.Current.Resources.Remove("WindowContentWidth");
      Application.Current.Resources.Add("WindowContentWidth", width);
      Application.Current.Resources.Remove("MainMenuControlHeight");
      Application.Current.Resources.Add("MainMenuControlHeight", windowContentHeight / 14);
      Application.Current.Resources.Remove("ProductTypeButtonHeight");
      // With cellWidth 21 this is 22 * 3 - 10 = 56.
      Application.Current.Resources.Add("ProductTypeButtonHeight", (cellWidth + 1) * 3 - 10);
      Application.Current.Resources.Remove("MarginLr0P3TbHalf");
      Application.Current.Resources.Add("MarginLr0P3TbHalf", new Thickness(cellWidth / 3, cellWidth / 2, cellWidth / 3, cellWidth / 2));
      Application.Current.Resources.Remove("ProductImageMargin");
      Application.Current.Resources.Add("ProductImageMargin", new Thickness(cellWidth / 3, cellWidth / 2, 0, cellWidth / 2));
      Application.Current.Resources.Remove("Margin0P4");
      Application.Current.Resources.Add("Margin0P4", new Thickness(cellWidth / 4));
      Application.Current.Resources.Remove("Margin0P3");
      Application.Current.Resources.Add("Margin0P3", new Thickness(cellWidth / 3));
      Application.Current.Resources.Remove("MarginLr0P3");
      Application.Current.Resources.Add("MarginLr0P3", new Thickness(cellWidth / 3, 0, cellWidth / 3, 0));
      Application.Current.Resources.Remove("MarginLr1");
      Application.Current.Resources.Add("MarginLr1", new Thickness(cellWidth, 0, cellWidth, 0));
      Application.Current.Resources.Remove("MarginLr2");
      Application.Current.Resources.Add("MarginLr2", new Thickness(cellWidth * 2, 0, cellWidth * 2, 0));
      Application.Current.Resources.Remove("MarginHalf");
      Application.Current.Resources.Add("MarginHalf", new Thickness(cellWidth / 2));
      Application.Current.Resources.Remove("Margin1");
      Application.Current.Resources.Add("Margin1", new Thickness(cellWidth));
      Application.Current.Resources.Remove("Margin2");
      Application.Current.Resources.Add("Margin2", new Thickness(cellWidth * 2));
      Application.Current.Resources.Remove("MarginTop0P3");
      Application.Current.Resources.Add("MarginTop0P3", new Thickness(0, cellWidth / 3, 0, 0));
      Application.Current.Resources.Remove("MarginTop1");
      Application.Current.Resources.Add("MarginTop1", new Thickness(0, cellWidth, 0, 0));
      Application.Current.Resources.Remove("MarginTop2");
      Application.Current.Resources.Add("MarginTop2", new Thickness(0, cellWidth * 2, 0, 0));
      Application.Current.Resources.Remove("MarginTop3");
      Application.Current.Resources.Add("MarginTop3", new Thickness(0, cellWidth * 3, 0, 0));
      Application.Current.Resources.Remove("MarginTop5");
      Application.Current.Resources.Add("MarginTop5", new Thickness(0, cellWidth * 5, 0, 0));
      Application.Current.Resources.Remove("MarginTb1");
      Application.Current.Resources.Add("MarginTb1", new Thickness(0, cellWidth, 0, cellWidth));
      Application.Current.Resources.Remove("MarginTb2");
      Application.Current.Resources.Add("MarginTb2", new Thickness(0, cellWidth * 2, 0, cellWidth * 2));
      Application.Current.Resources.Remove("MarginTbHalf");
      Application.Current.Resources.Add("MarginTbHalf", new Thickness(0, cellWidth * 0.5, 0, cellWidth * 0.5));
      Application.Current.Resources.Remove("MarginTb0P3");
      Application.Current.Resources.Add("MarginTb0P3", new Thickness(0, cellWidth / 3, 0, cellWidth / 3));
      Application.Current.Resources.Remove("MarginBottomHalf");
      Application.Current.Resources.Add("MarginBottomHalf", new Thickness(0, 0, 0, cellWidth / 2));
      Application.Current.Resources.Remove("MarginBottom1");
      Application.Current.Resources.Add("MarginBottom1", new Thickness(0, 0, 0, cellWidth));
      Application.Current.Resources.Remove("MarginTopHalf");
      Application.Current.Resources.Add("MarginTopHalf", new Thickness(0, cellWidth * 0.5, 0, 0));
      Application.Current.Resources.Remove("MarginRight1");
      Application.Current.Resources.Add("MarginRight1", new Thickness(0, 0, cellWidth, 0));
      Application.Current.Resources.Remove("MarginRight2");
      Application.Current.Resources.Add("MarginRight2", new Thickness(0, 0, cellWidth * 2, 0));
      Application.Current.Resources.Remove("MarginRight10");
      Application.Current.Resources.Add("MarginRight10", new Thickness(0, 0, cellWidth * 10, 0));
      Application.Current.Resources.Remove("MarginLeft0P3");
      Application.Current.Resources.Add("MarginLeft0P3", new Thickness(cellWidth / 3, 0, 0, 0));
      Application.Current.Resources.Remove("MarginLeft1");
      Application.Current.Resources.Add("MarginLeft1", new Thickness(cellWidth, 0, 0, 0));
      Application.Current.Resources.Remove("MarginLeft1P5");
      Application.Current.Resources.Add("MarginLeft1P5", new Thickness(cellWidth * 1.5, 0, 0, 0));
      Application.Current.Resources.Remove("MarginLeft2");
      Application.Current.Resources.Add("MarginLeft2", new Thickness(cellWidth * 2, 0, 0, 0));
      Application.Current.Resources.Remove("MarginLeft3");
      Application.Current.Resources.Add("MarginLeft3", new Thickness(cellWidth * 3, 0, 0, 0));
      Application.Current.Resources.Remove("MarginLeft5");
      Application.Current.Resources.Add("MarginLeft5", new Thickness(cellWidth * 5, 0, 0, 0));
      Application.Current.Resources.Remove("MenuBorderMargin");
      Application.Current.Resources.Add("MenuBorderMargin", new Thickness(cellWidth*1.5, cellWidth, cellWidth*1.5 - 5, cellWidth));
      Application.Current.Resources.Remove("BasicWidthX0P3");
      Application.Current.Resources.Add("BasicWidthX0P3", cellWidth * 0.3);
      Application.Current.Resources.Remove("BasicWidthX0P25");
      Application.Current.Resources.Add("BasicWidthX0P25", cellWidth * 0.25);
      Application.Current.Resources.Remove("BasicWidthHalf");
      Application.Current.Resources.Add("BasicWidthHalf", cellWidth * 0.5);
      Application.Current.Resources.Remove("BasicWidthX0P7");
      Application.Current.Resources.Add("BasicWidthX0P7", cellWidth * 0.7);
      Application.Current.Resources.Remove("BasicWidthX0P8");
      Application.Current.Resources.Add("BasicWidthX0P8", cellWidth * 0.8);
      Application.Current.Resources.Remove("BasicWidth");
      Application.Current.Resources.Add("BasicWidth", cellWidth);
      Application.Current.Resources.Remove("BasicWidthX1P3");
      Application.Current.Resources.Add("BasicWidthX1P3", cellWidth * 1.3);
      Application.Current.Resources.Remove("BasicWidthX1P5");
      Application.Current.Resources.Add("BasicWidthX1P5", cellWidth * 1.5);
      Application.Current.Resources.Remove("BasicWidthX1P7");
      Application.Current.Resources.Add("BasicWidthX1P7", cellWidth * 1.7);
      Application.Current.Resources.Remove("BasicWidthX2");
      Application.Current.Resources.Add("BasicWidthX2", cellWidth * 2);
      Application.Current.Resources.Remove("BasicWidthX2P5");
      Application.Current.Resources.Add("BasicWidthX2P5", cellWidth * 2.5);
      Application.Current.Resources.Remove("ListRowHeight");
      Application.Current.Resources.Add("ListRowHeight", cellWidth * 2.381);
      Application.Current.Resources.Remove("BasicWidthX3");
      Application.Current.Resources.Add("BasicWidthX3", cellWidth * 3);
      Application.Current.Resources.Remove("BasicWidthX3P5");
      Application.Current.Resources.Add("BasicWidthX3P5", cellWidth * 3.5);
      Application.Current.Resources.Remove("BasicWidthX4");
      Application.Current.Resources.Add("BasicWidthX4", cellWidth * 4);
      Application.Current.Resources.Remove("BasicWidthX5");
      Application.Current.Resources.Add("BasicWidthX5", cellWidth * 5);
      Application.Current.Resources.Remove("BasicWidthX6");
      Application.Current.Resources.Add("BasicWidthX6", cellWidth * 6);
      Application.Current.Resources.Remove("BasicWidthX6P5");
      Application.Current.Resources.Add("BasicWidthX6P5", cellWidth * 6.5);
      Application.Current.Resources.Remove("BasicWidthX7");
      Application.Current.Resources.Add("BasicWidthX7", cellWidth * 7);
      Application.Current.Resources.Remove("BasicWidthX8");
      Application.Current.Resources.Add("BasicWidthX8", cellWidth * 8);
      Application.Current.Resources.Remove("BasicWidthX9");
      Application.Current.Resources.Add("BasicWidthX9", cellWidth * 9);
      Application.Current.Resources.Remove("BasicWidthX10");
      Application.Current.Resources.Add("BasicWidthX10", cellWidth * 10);
      Application.Current.Resources.Remove("BasicWidthX12");
      Application.Current.Resources.Add("BasicWidthX12", cellWidth * 12);
      Application.Current.Resources.Remove("BasicWidthX14");
      Application.Current.Resources.Add("BasicWidthX14", cellWidth * 14);
      Application.Current.Resources.Remove("BasicWidthX15");
      Application.Current.Resources.Add("BasicWidthX15", cellWidth * 15);
      Application.Current.Resources.Remove("BasicWidthX20");
      Application.Current.Resources.Add("BasicWidthX20", cellWidth * 20);
      // These four go into the window's own Resources through the indexer, so only this window's
      // lookups see them. With cellWidth 21 the login panel is 462 by 388.5.
      Resources["LoginTitleMargin"] = new Thickness(cellWidth * 2, cellWidth * 1.5, cellWidth * 2, cellWidth);
      Resources["ComboBoxPadding"] = new Thickness(27, cellWidth / 2, 27, cellWidth / 2);
      Resources["LoginWidth"] = cellWidth * 22;
      Resources["LoginHeight"] = cellWidth * 18.5;
      // Both triangle points sit 3.5 cells from the origin, which is 73.5 with cellWidth 21.
      Application.Current.Resources.Remove("TriangleToPoint");
      Application.Current.Resources.Add("TriangleToPoint", new Point(cellWidth * 3.5, 0));
      Application.Current.Resources.Remove("TriangleEndPoint");
      Application.Current.Resources.Add("TriangleEndPoint", new Point(0, cellWidth * 3.5));
    }

    /// <summary>
    /// Finds the password-reset page. The base URL comes from the url element under the root of
    /// config.xml, with a default when the file or element is missing. The base then serves
    /// /api/platform/urls, requested synchronously on the UI thread. Any failure, including a
    /// missing key, null data or a non-web value, ends at the default page.
    /// </summary>
    private void ForgetPasswordButton_Click(object sender, RoutedEventArgs e) {
      var url = "";
      try {
        var configDocument = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "config.xml");
        if(configDocument.Root != null){
          var u = configDocument.Root.Element("url");
          if (u != null) {
            var o = u.Value;
            if (!string.IsNullOrWhiteSpace(o)) {
              url = o;
            }
          }
        }
      } catch (Exception exception) {
        App.log.Error(exception.Message);
        App.log.Error(exception.StackTrace);
      }

      if (string.IsNullOrWhiteSpace(url)) {
        url = "https://portal.pos-vendor.example";
      }

      try {
        var res = ByHttpClient.GetWithoutToken<Dictionary<string, string>>(url + "/api/platform/urls", null);

        if (res.Code == "1") {
          var resetUrl = res.Data["reset_password_url"];
          if (IsWebUrl(resetUrl)) {
            Process.Start(resetUrl);
            return;
          }
        }
      } catch (Exception exception) {
        App.log.Error(exception.Message);
        App.log.Error(exception.StackTrace);
      }
      Process.Start("https://portal.pos-vendor.example");
    }

    /// <summary>
    /// Formats the time on the calling thread, then writes the label through Dispatcher.Invoke so a
    /// background timer can call this.
    /// </summary>
    public void UpdateTime(DateTime dateTime) {
      var time = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
      this.Dispatcher.Invoke(() => {
        if (TimeTextBlock != null && time != TimeTextBlock.Text) {
          TimeTextBlock.Text = "北京时间:" + time;
        }
      });
    }

    private void Username_OnKeyDown(object sender, KeyEventArgs e) {
      // Checks the live keyboard state rather than e.Key. Marking the event handled stops the
      // Enter press from going further once focus moves.
      if (Keyboard.IsKeyDown(Key.Return)) {
        PasswordTextBox.Focus();
        e.Handled = true;
      }
    }

    private void GoIndex(object sender, RoutedEventArgs e) {
      Process.Start("www.pos-vendor.example");
    }


    /// <summary>
    /// Serves as the fallback for every QR failure. The choice between username and employee mode
    /// depends on IsTenantLogin.
    /// </summary>
    private void PasswordLogin_Click(object sender, RoutedEventArgs e) {
      if (_loginModel.IsTenantLogin) {
        _loginModel.IsUsernameLogin = true;
        UsernameTextBox.Focus();
      } else {
        _loginModel.IsEmployeeLogin = true;
        PasswordTextBox.Focus();
      }
    }

    /// <summary>
    /// Each switch to QR mode requests a fresh code. The fixed username locked in Window_Loaded
    /// never gets QR login.
    /// </summary>
    private void QrCodeLogin_Click(object sender, RoutedEventArgs e) {
      if (!string.Equals(TenantInfoCache.TenantInfo.Username, "demo123456")) {
        _loginModel.IsQrLogin = true;
        LoadQrCode();
      }
    }

    private void CaptchaLogin_Click(object sender, RoutedEventArgs e) {
      // Ignored while the prefilled account is active.
      if (_loginModel.IsTryAccountNotFilled) {
        _loginModel.IsCaptchaLogin = true;
        MobilePhoneTextBox.Focus();
      }
    }

    /// <summary>
    /// Prefills a fixed account in username mode. Clearing IsTryAccountNotFilled also makes
    /// LoginWindow_OnPreviewKeyDown swallow all keys and disables CaptchaLogin_Click until
    /// CancelTryCircle_OnClick.
    /// </summary>
    private void TryCircle_OnClick(object sender, RoutedEventArgs e) {
      _loginModel.IsUsernameLogin = true;
      UsernameTextBox.Text = "demo123456";
      PasswordTextBox.Password = "123456";
      _loginModel.IsTryAccountNotFilled = false;
    }

    /// <summary>
    /// Requests a phone captcha and stores the returned id. The phone number is validated the same
    /// way as in DoCaptchaLogin. On failure HandleErrorMessage reports the reply. The finally
    /// resets the guard and hides the overlay on every exit.
    /// </summary>
    private async void RetrieveCaptcha_OnClick(object sender, RoutedEventArgs e) {
      if (_retrievingCaptcha) return;
      try {
        _retrievingCaptcha = true;
        var mobilePhone = MobilePhoneTextBox.Text;
        if (string.IsNullOrWhiteSpace(mobilePhone)) {
          new MessageWindow("请先输入手机号！", false, false, this).ShowDialog();
          MobilePhoneTextBox.Focus();
          return;
        }

        if (!InputCheck.MobilePhoneCheck(mobilePhone)) {
          new MessageWindow("请输入正确的手机号！", false, false, this).ShowDialog();
          MobilePhoneTextBox.Focus();
          return;
        }

        ShowLoading();
        var r = await Task.Run(() => ByHttpClient.Get<string>("/captcha/phone?operateType=login&mobilePhone=" + mobilePhone, null,
          false));
        if (r.Code == "1" && r.Data != null) {
          LoadingWindow.Current.Hide();
          RequestCaptchaButton.IsEnabled = false;
          _captchaId = r.Data;
          // This dialog is modal, so the countdown only starts after the user dismisses it.
          new MessageWindow("验证码发送成功！", false, false, this, MessageType.Success).ShowDialog();
          var i = 60;
          RequestCaptchaButton.Content = "重新发送(" + i + ")";
          if (_timer != null) {
            _timer.Stop();
            _timer = null;
          }

          _timer = new DispatcherTimer {
            Interval = TimeSpan.FromMilliseconds(1000)
          };
          // The label shows 60 at start and counts down once per second. After 60 ticks it shows
          // 0, and the next tick restores the button text, re-enables the button and stops this
          // timer.
          _timer.Tick += (s, args) => {
            if (i > 0) {
              i--;
              RequestCaptchaButton.Content = "重新发送(" + i + ")";
            } else {
              RequestCaptchaButton.Content = "获取验证码";
              RequestCaptchaButton.IsEnabled = true;
              _timer.Stop();
            }
          };
          _timer.Start();
        } else {
          ByHttpClient.HandleErrorMessage(r, this, true);
        }
      } finally {
        _retrievingCaptcha = false;
        LoadingWindow.Current.Hide();
      }
    }

    private void LoginWindow_OnPreviewKeyDown(object sender, KeyEventArgs e) {
      // Preview events tunnel before the controls see them, so while the prefilled account is
      // active no key, Enter included, reaches any input.
      if (!_loginModel.IsTryAccountNotFilled) {
        e.Handled = true;
      }
    }

    private void EmployeeLoginHelp_Click(object sender, RoutedEventArgs e) {
      new MessageWindow("首次登录 密码为您的手机号\r\n请登录后至后台修改", false, false, this).ShowDialog();
    }

    private void RegisterButton_OnClick(object sender, RoutedEventArgs e) {
      new RegisterWindow(this).Show();
      // The window is hidden rather than closed, so the closing handler is not involved and the
      // window can be shown again with its inputs cleared.
      Hide();
    }

    private void LicenseButton_OnClick(object sender, RoutedEventArgs e) {
      new LicenseWindow(this).ShowDialog();
    }

    private void MobilePhone_OnKeyDown(object sender, KeyEventArgs e) {
      // Enter in the phone box moves focus to the captcha box.
      if (Keyboard.IsKeyDown(Key.Return)) {
        CaptchaTextBox.Focus();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Undoes TryCircle_OnClick: keys work again, inputs are emptied and captcha mode returns.
    /// </summary>
    private void CancelTryCircle_OnClick(object sender, RoutedEventArgs e) {
      _loginModel.IsTryAccountNotFilled = true;
      _loginModel.IsCaptchaLogin = true;
      MobilePhoneTextBox.Text = "";
      CaptchaTextBox.Text = "";
      UsernameTextBox.Text = "";
      PasswordTextBox.Password = "";
      MobilePhoneTextBox.Focus();
    }

    /// <summary>
    /// Shows an upgrade prompt through Dispatcher.Invoke so it can be called from any thread. When
    /// Muv exceeds the constant, the prompt is mandatory and ends in DoClose. Only otherwise is
    /// VersionCode checked, which gives an optional prompt with a confirm button. Either path opens
    /// AppPath when it is a web URL and a default page otherwise.
    /// </summary>
    public void ShowUpgradeInfo(UpgradeInfo upgradeInfo) {
      if (upgradeInfo != null) {
        if (upgradeInfo.Muv > Convert.ToInt32("258")) {
          Dispatcher.Invoke(() => {
            new MessageWindow("发现新版本，请升级！", false, false, this).ShowDialog();
            try {
              if (string.IsNullOrWhiteSpace(upgradeInfo.AppPath) || !IsWebUrl(upgradeInfo.AppPath)) {
                Process.Start("https://www.pos-vendor.example");
              } else {
                Process.Start(upgradeInfo.AppPath);
              }
              Closing -= LoginWindow_OnClosing;
              DoClose();
            } catch (Exception e) {
              App.log.Error(e.Message);
              App.log.Error(e.StackTrace);
            }
          });
        } else if (upgradeInfo.VersionCode > Convert.ToInt32("258")) {
          Dispatcher.Invoke(() => {
            var m = new MessageWindow("发现新版本，是否升级！", true, false, this);
            m.ConfirmButtonClick += () => {
              try {
                if (string.IsNullOrWhiteSpace(upgradeInfo.AppPath) || !IsWebUrl(upgradeInfo.AppPath)) {
                  Process.Start("https://www.pos-vendor.example");
                } else {
                  Process.Start(upgradeInfo.AppPath);
                }
                Closing -= LoginWindow_OnClosing;
                DoClose();
              } catch (Exception e) {
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
              }
            };
            m.ShowDialog();
          });
        }
      }
    }
  }
}
