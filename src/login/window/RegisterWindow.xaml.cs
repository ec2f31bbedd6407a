/*
 * Code-behind for a tenant registration window that collects a username, password and
 * confirmation, mobile phone, SMS code and how the user heard of the software. Each field is
 * checked when its box loses focus, and the result is written as a tip text and border brush into
 * a bound model. The tip text "OK" doubles as the pass flag that IsTenantInfoOk and
 * RegisterButton_OnClick read. Username and phone go through local rules first, then a server
 * check for whether they are already taken. Requesting a code stores a captcha id and starts a
 * countdown, and registering posts the tenant data with that id and the typed code. GoBack returns
 * to the owner window, while any other close ends the whole process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using NordeTec.Properties;
using NordeTec.app;
using NordeTec.common;
using NordeTec.common.utils;
using NordeTec.confirm;
using NordeTec.confirm.window;
using NordeTec.result;
using NordeTec.system.model;
using NordeTec.tenant.model;
using MessageWindow = NordeTec.confirm.window.MessageWindow;

namespace NordeTec.login.window
{
    /// <summary>
    /// 租户注册页面
    /// </summary>
    public partial class RegisterWindow
    {
        /// <summary>
        /// Set by the constructor to the most recently created instance of this window.
        /// </summary>
        public static RegisterWindow Current { get; private set; }

        /// <summary>
        /// View model bound to MainPanel. Each setter raises PropertyChanged with its own name, so
        /// the bound tip, border or source option refreshes as soon as a handler assigns it.
        /// </summary>
        private class RegisterModel : INotifyPropertyChanged
        {
            /// <summary>
            /// The three source flags are independent booleans and nothing here makes them
            /// exclusive. When several are true, DoRegister decides the sent value with the
            /// precedence referrer, then network, then other.
            /// </summary>
            private bool _fromNetwork;
            /// <summary>
            /// 是否来自网络
            /// </summary>
            public bool FromNetwork
            {
                get => _fromNetwork;
                set
                {
                    _fromNetwork = value;
                    OnPropertyChanged();
                }
            }

            private bool _fromFriend;
            /// <summary>
            /// 是否来自朋友推荐
            /// </summary>
            public bool FromFriend
            {
                get => _fromFriend;
                set
                {
                    _fromFriend = value;
                    OnPropertyChanged();
                }
            }

            private bool _fromReferrer;
            /// <summary>
            /// 是否来自推销人
            /// </summary>
            public bool FromReferrer
            {
                get => _fromReferrer;
                set
                {
                    _fromReferrer = value;
                    OnPropertyChanged();
                }
            }

            #region Tips

            /// <summary>
            /// Each tip starts as a grey hint. Validation replaces it with an error in red, or with
            /// "OK" in green. IsTenantInfoOk tests for the exact text "OK", so any other success
            /// wording would block registration.
            /// </summary>
            private string _usernameTip = "以字母开头+数字，6-20个字符";
            /// <summary>
            /// 用户名提示
            /// </summary>
            public string UsernameTip
            {
                get => _usernameTip;
                set 
                { 
                    _usernameTip = value; 
                    OnPropertyChanged(); 
                }
            }

            /// <summary>
            /// Only the display colour paired with UsernameTip: DarkGray means not yet checked, Red
            /// means failed, Green means passed. No check reads the brushes.
            /// </summary>
            private Brush _usernameBrush = Brushes.DarkGray;
            public Brush UsernameBrush
            {
                get => _usernameBrush;
                set 
                { 
                    _usernameBrush = value; 
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The default hint is the same text that PasswordBox_OnLostFocus puts back in red when
            /// the password is over 20 characters or contains anything other than letters and
            /// digits.
            /// </summary>
            private string _passwordTip = "6-20个字符，使用字母数字组成";
            public string PasswordTip
            {
                get => _passwordTip;
                set 
                { 
                    _passwordTip = value; 
                    OnPropertyChanged(); 
                }
            }

            private Brush _passwordBrush = Brushes.DarkGray;
            /// <summary>
            /// 密码提示边框颜色
            /// </summary>
            public Brush PasswordBrush
            {
                get => _passwordBrush;
                set 
                { 
                    _passwordBrush = value; 
                    OnPropertyChanged(); 
                }
            }

            /// <summary>
            /// Also rewritten by the Password box handler when a confirmation is already entered,
            /// so changing the first password re-judges the match.
            /// </summary>
            private string _confirmPasswordTip = "再次输入密码";
            /// <summary>
            /// 确认密码提示语
            /// </summary>
            public string ConfirmPasswordTip
            {
                get => _confirmPasswordTip;
                set 
                { 
                    _confirmPasswordTip = value; 
                    OnPropertyChanged(); 
                }
            }

            private Brush _confirmPasswordBrush = Brushes.DarkGray;
            /// <summary>
            /// 确认密码提示框边框背景色
            /// </summary>
            public Brush ConfirmPasswordBrush
            {
                get => _confirmPasswordBrush;
                set 
                { 
                    _confirmPasswordBrush = value; 
                    OnPropertyChanged(); 
                }
            }

            /// <summary>
            /// Becomes "OK" only after the server reports the number as free, not after the local
            /// format check alone.
            /// </summary>
            private string _mobilePhoneTip = "输入有效手机号码";
            public string MobilePhoneTip
            {
                get => _mobilePhoneTip;
                set 
                { 
                    _mobilePhoneTip = value; 
                    OnPropertyChanged(); 
                }
            }

            private Brush _mobilePhoneBrush = Brushes.DarkGray;
            public Brush MobilePhoneBrush
            {
                get => _mobilePhoneBrush;
                set 
                { 
                    _mobilePhoneBrush = value; 
                    OnPropertyChanged(); 
                }
            }

            /// <summary>
            /// Unlike the other fields, this one gets "OK" from a purely local length check. The
            /// server judges the code only when DoRegister posts it.
            /// </summary>
            private string _validationCodeTip = "填写收到的验证码";
            public string ValidationCodeTip
            {
                get => _validationCodeTip;
                set 
                { 
                    _validationCodeTip = value;
                    OnPropertyChanged(); 
                }
            }

            private Brush _validationCodeBrush = Brushes.DarkGray;
            public Brush ValidationCodeBrush
            {
                get => _validationCodeBrush;
                set 
                { 
                    _validationCodeBrush = value;
                    OnPropertyChanged();
                }
            }

            #endregion

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName fills in the calling property's name, so the setters call this
            /// without arguments.
            /// </summary>
            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 注册页面对应的数据对象模型
        /// </summary>
        private readonly RegisterModel _registerModel = new RegisterModel();
        /// <summary>
        /// 验证码标识
        /// </summary>
        private string _captchaId;
        /// <summary>
        /// 验证码倒计时
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="owner"></param>
        public RegisterWindow(Window owner) 
        {
            // Must run first so that the named controls such as MainPanel and Username exist
            // before the lines below use them.
            InitializeComponent();

            Current = this;

            Owner = owner;
            // The window takes the owner's exact size and place. GoBack later copies this window's
            // position back to the owner, so dragging here also moves where the login window
            // reappears.
            Width = owner.Width;
            Height = owner.Height;
            Left = owner.Left;
            Top = owner.Top;

            // Only MainPanel gets the model, so bindings inside it resolve tips, brushes and
            // source flags against _registerModel.
            MainPanel.DataContext = _registerModel;

            #region 加载背景

            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri("pack://application:,,,/Resources/background/1920/login.jpg"); // 加载路径
            // Decoding at window size instead of the image's full size stores fewer pixels. For
            // example, a window 1280 wide decodes the 1920-wide image to 1280 pixels across.
            // Because both width and height are set, the image is scaled to exactly the window's
            // size.
            bmp.DecodePixelWidth = (int)Width; //将图片内存分配数改小，用来压缩图片
            bmp.DecodePixelHeight = (int)Height;
            // UriSource and DecodePixel settings only take effect between BeginInit and EndInit.
            bmp.EndInit();
            // Freezing makes the bitmap read-only, which lets the brush use it without change
            // tracking.
            bmp.Freeze();
            Background = new ImageBrush(bmp);

            #endregion

            Username.Focus();
        }

        /// <summary>
        /// 拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move this borderless-style window by holding the mouse on the header.
            DragMove();
        }

        /// <summary>
        /// 后退，到登录页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoBack(object sender, RoutedEventArgs e)
        {
            // The owner is shown at this window's current position, so the user lands back on
            // login where they left off.
            Owner.Activate();
            Owner.Top = Top;
            Owner.Left = Left;
            Owner.Show();

            // Stops the countdown so its tick handler no longer writes to SendCode after the
            // window closes.
            if (_timer != null) // 停止倒计时器
            {
                _timer.Stop();
                _timer = null;
            }
            // Must be unsubscribed before Close. Close raises Closed, and RegisterWindow_OnClosed
            // would otherwise end the whole process instead of returning to login.
            Closed -= RegisterWindow_OnClosed; // 解除关闭主程序事件绑定
            Close(); // 关闭当前注册窗口
        }

        /// <summary>
        /// 用户名文本通过监测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Username_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true cancels the typed text, so characters that fail the
            // digit-or-letter check never reach the box.
            e.Handled = !InputCheck.NatureNumberAndLetterCheck(e.Text);
        }

        /// <summary>
        /// 验证用户名
        /// </summary>
        private async void ValidateUsername()
        {
            // The typed username is appended to the query as it stands.
            string uri = "/platform/tenant/exist-account?username=" + Username.Text;

            // Code "1" means the server found the name free, and "register.000004" means it is
            // taken. Any other code is passed to HandleErrorMessage with this window, and the tip
            // keeps its previous text.
            Result<object> result = ByHttpClient.Get<object>(uri, null, false);
            if (result.Code == "1")
            {
                _registerModel.UsernameTip = "OK";
                _registerModel.UsernameBrush = Brushes.Green;
            }
            else if (result.Code == "register.000004")
            {
                _registerModel.UsernameTip = "用户名已存在";
                _registerModel.UsernameBrush = Brushes.Red;
            }
            else
            {
                ByHttpClient.HandleErrorMessage(result, this, true);
            }
        }

        /// <summary>
        /// 验证手机号码
        /// </summary>
        private async void ValidateMobilePhone()
        {
            string uri = "/platform/tenant/exist-phone?mobilePhone=" + MobilePhone.Text;

            // Same pattern as ValidateUsername: "1" means free, "register.000005" means taken, and
            // anything else goes to the shared error handler.
            Result<object> result = ByHttpClient.Get<object>(uri, null, false);
            if (result.Code == "1")
            {
                _registerModel.MobilePhoneTip = "OK";
                _registerModel.MobilePhoneBrush = Brushes.Green;
            }
            else if (result.Code == "register.000005")
            {
                _registerModel.MobilePhoneTip = "手机号已存在";
                _registerModel.MobilePhoneBrush = Brushes.Red;
            }
            else
            {
                ByHttpClient.HandleErrorMessage(result, this, true);
            }
        }

        /// <summary>
        /// TextBox验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // One handler serves the Username, MobilePhone and ValidationCode boxes, and the
            // sender's identity picks the branch.
            TextBox textBox = (TextBox) sender;
            string content = textBox.Text;

            if (textBox == Username)
            {
                if (string.IsNullOrEmpty(content))
                {
                    _registerModel.UsernameTip = "账号不能为空";
                    _registerModel.UsernameBrush = Brushes.Red;
                    return;
                }
                // The rules run in order: empty, too short, too long, then pattern. For example,
                // "ab12" stops at the too-short message before the pattern is checked.
                if (content.Length < 6)
                {
                    _registerModel.UsernameTip = "不能少于6个字符";
                    _registerModel.UsernameBrush = Brushes.Red;
                    return;
                }
                if (content.Length > 20)
                {
                    _registerModel.UsernameTip = "不能多于20个字符";
                    _registerModel.UsernameBrush = Brushes.Red;
                    return;
                }
                if (!InputCheck.UserNameCheck(content))
                {
                    _registerModel.UsernameTip = "账号必须为字母开头+数字组合";
                    _registerModel.UsernameBrush = Brushes.Red;
                    return;
                }
                // The server is asked only after every local rule passes. This call is not
                // awaited, so the tip changes when the request returns.
                ValidateUsername();
            }
            else if (textBox == MobilePhone)
            {
                if (string.IsNullOrEmpty(content))
                {
                    _registerModel.MobilePhoneTip = "手机号不能为空";
                    _registerModel.MobilePhoneBrush = Brushes.Red;
                    return;
                }
                // The phone needs a non-empty value and a passed MobilePhoneCheck before any
                // server round trip.
                if (!InputCheck.MobilePhoneCheck(content))
                {
                    _registerModel.MobilePhoneTip = "手机号格式不正确";
                    _registerModel.MobilePhoneBrush = Brushes.Red;
                    return;
                }
                ValidateMobilePhone();
            }
            else if (textBox == ValidationCode)
            {
                if (string.IsNullOrEmpty(content))
                {
                    _registerModel.ValidationCodeTip = "验证码不能为空";
                    _registerModel.ValidationCodeBrush = Brushes.Red;
                    return;
                }
                // Any length other than 6 fails, so for example a 5-digit code gets the red hint.
                // The value itself is not compared here.
                if (content.Length != 6)
                {
                    _registerModel.ValidationCodeTip = "请输入正确的验证码";
                    _registerModel.ValidationCodeBrush = Brushes.Red;
                    return;
                }
                _registerModel.ValidationCodeTip = "OK";
                _registerModel.ValidationCodeBrush = Brushes.Green;
            }
        }

        /// <summary>
        /// 手机号码验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MobilePhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Cancels any typed text that fails the digit check, so the phone box only receives
            // characters that pass NatureNumberCheck.
            e.Handled = !InputCheck.NatureNumberCheck(e.Text);
        }

        /// <summary>
        /// 密码框验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // One handler serves both password boxes, and the sender decides which tip is updated.
            PasswordBox passwordBox = (PasswordBox)sender;
            string password = passwordBox.Password;

            // Rules in order: empty, fewer than 6, then over 20 or non-alphanumeric. For example,
            // "abc12!" is long enough but fails the character check and gets the default hint in
            // red.
            if (passwordBox == Password)
            {
                if (string.IsNullOrEmpty(password))
                {
                    _registerModel.PasswordTip = "密码不能为空";
                    _registerModel.PasswordBrush = Brushes.Red;
                }
                else if (password.Length < 6)
                {
                    _registerModel.PasswordTip = "不能少于6个字符";
                    _registerModel.PasswordBrush = Brushes.Red;
                }
                else if (password.Length > 20 || !InputCheck.NatureNumberAndLetterCheck(password))
                {
                    _registerModel.PasswordTip = "6-20个字符，使用字母数字组成";
                    _registerModel.PasswordBrush = Brushes.Red;
                }
                else
                {
                    _registerModel.PasswordTip = "OK";
                    _registerModel.PasswordBrush = Brushes.Green;
                }

                // 对比密码和确认密码
                string confirmPassword = ConfirmPassword.Password;
                // The match is compared only when a confirmation already exists, so leaving the
                // first box before typing the second does not mark the confirmation as wrong.
                if (!string.IsNullOrEmpty(confirmPassword))
                {
                    if (password != confirmPassword)
                    {
                        _registerModel.ConfirmPasswordTip = "密码和确认密码不一致";
                        _registerModel.ConfirmPasswordBrush = Brushes.Red;
                    }
                    else
                    {
                        _registerModel.ConfirmPasswordTip = "OK";
                        _registerModel.ConfirmPasswordBrush = Brushes.Green;
                    }
                }
            }
            else if (passwordBox == ConfirmPassword)
            {
                // The confirmation is judged against the current first password. Its own character
                // rules are not rechecked, because it must equal a password that is checked
                // separately.
                string originPassword = Password.Password;

                if (string.IsNullOrEmpty(password))
                {
                    _registerModel.ConfirmPasswordTip = "确认密码不能为空";
                    _registerModel.ConfirmPasswordBrush = Brushes.Red;
                }
                else if (password.Length < 6)
                {
                    _registerModel.ConfirmPasswordTip = "不能少于6个字符";
                    _registerModel.ConfirmPasswordBrush = Brushes.Red;
                }
                else if(originPassword != password)
                {
                    _registerModel.ConfirmPasswordTip = "密码和确认密码不一致";
                    _registerModel.ConfirmPasswordBrush = Brushes.Red;
                }
                else
                {
                    _registerModel.ConfirmPasswordTip = "OK";
                    _registerModel.ConfirmPasswordBrush = Brushes.Green;
                }
            }
        }

        /// <summary>
        /// 检验租户信息是否正确
        /// </summary>
        /// <returns>true正确</returns>
        private bool IsTenantInfoOk()
        {
            // Checks run in form order, and the first failing field gets focus. The SMS code is
            // not part of this check, because it is needed only for the final register step.
            if (_registerModel.UsernameTip != "OK")
            {
                SetTextFocus(Username);
                return false;
            }
            if (_registerModel.PasswordTip != "OK")
            {
                SetPasswordFocus(Password);
                return false;
            }
            if (_registerModel.ConfirmPasswordTip != "OK")
            {
                SetPasswordFocus(ConfirmPassword);
                return false;
            }
            if (_registerModel.MobilePhoneTip != "OK")
            {
                SetTextFocus(MobilePhone);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RetrieveValidationCode_OnClick(object sender, RoutedEventArgs e)
        {
            // A code is requested only after username, passwords and phone all show "OK", so the
            // SMS goes to a phone the server already confirmed as unused.
            if (!IsTenantInfoOk()) return;

            RetrieveValidationCode();
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        private async void RetrieveValidationCode()
        {
            string mobilePhone = MobilePhone.Text;

            // On success, the returned Data is the captcha id that DoRegister later sends with the
            // typed code.
            Result<string> result = ByHttpClient.Get<string>("/captcha/phone?operateType=REG&mobilePhone=" + mobilePhone, null, false);
            if (result.Code == "1")
            {
                // The button is disabled before the modal success message, so it cannot be clicked
                // again while the dialog blocks.
                SendCode.IsEnabled = false; // 禁用获取按钮

                _captchaId = result.Data;

                // 成功提示
                new MessageWindow("验证码发送成功！", false, false, this, MessageType.Success).ShowDialog();

                // The counter is captured by the tick closure. The label shows 60, each second
                // counts down to 0, and the next tick restores the label and re-enables the
                // button. That is about 61 seconds from the start.
                int i = 60;
                SendCode.Content = "重新发送(" + i + ")";
                // 初始化计时器
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer = null;
                }
                _timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(1000)
                };
                _timer.Tick += delegate
                {
                    if (i > 0)
                    {
                        i--;
                        SendCode.Content = "重新发送(" + i + ")";
                    }
                    else
                    {
                        SendCode.Content = "获取验证码";
                        SendCode.IsEnabled = true; // 启用获取按钮
                        // Stops only the timer object, and _timer stays assigned so GoBack can
                        // still stop it safely.
                        _timer.Stop();
                    }
                };
                _timer.Start();
            }
            else
            {
                ByHttpClient.HandleErrorMessage<string>(result, this, true);
            }
        }

        private void SetTextFocus(TextBox textBox)
        {
            textBox.Focus();
            // Puts the caret after the existing text so the user can continue typing or deleting
            // from the end.
            textBox.SelectionStart = textBox.Text.Length; //设置光标的位置到文本尾
        }

        private void SetPasswordFocus(PasswordBox passwordBox)
        {
            passwordBox.Focus();
        }

        /// <summary>
        /// 进入到下一个信息确认界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegisterButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The gates run in a fixed order: field tips, SMS code tip, licence checkbox, source
            // choice, then referrer selection. Each failure shows focus or a message and stops.
            if (!IsTenantInfoOk()) return; // 校验租户信息是否满足要求

            if (_registerModel.ValidationCodeTip != "OK")
            {
                SetTextFocus(ValidationCode);
                return;
            }

            // 校验是否同意软件许可协议
            if (LicenseCheckBox.IsChecked != true)
            {
                new MessageWindow("请先阅读并同意软件使用许可协议！", false, false, this).ShowDialog();
                return;
            }

            if (!_registerModel.FromFriend && !_registerModel.FromNetwork && !_registerModel.FromReferrer)
            {
                new MessageWindow("请选择软件获知方式！", false, false, this).ShowDialog();
                return;
            }

            // A referrer must be picked only when that source is chosen. The other sources skip
            // this check.
            if (_registerModel.FromReferrer && ReferrerComboBox.SelectedItem == null)
            {
                new MessageWindow("请选择推销人！", false, false, this).ShowDialog();
                return;
            }

            DoRegister();
        }

        /// <summary>
        /// 执行注册操作
        /// </summary>
        private async void DoRegister()
        {
            // The password is sent as an MD5 hash. Device is "P@" followed by the "mac" system
            // parameter. The source value is 1 for referrer, else 2 for network, else 3. For
            // example, both referrer and network checked gives 1, and only friend gives 3.
            TenantInfo tenantInfo = new TenantInfo
            {
                Username = Username.Text,
                Password = Md5Utils.Md5Encrypt(Password.Password),
                MobilePhone = MobilePhone.Text,
                Device = "P@" + SystemParam.Get("mac"),
                Rt = (byte?)(_registerModel.FromReferrer ? 1 : (_registerModel.FromNetwork ? 2 : 3)),
                Referrer = _registerModel.FromReferrer ? (string)ReferrerComboBox.SelectedValue : null
            };

            string captcha = ValidationCode.Text;

            // Sends the id from the last successful code request together with the typed code. If
            // no code was requested, _captchaId is null and concatenates as empty text.
            Result<int?> result = ByHttpClient.Post<int?>(
                "platform/tenant/register?captchaId=" + _captchaId + "&captcha=" + captcha, tenantInfo, null, false);
            if (result.Code == "1")
            {
                // On success the form grid is swapped for the confirmation grid in place, and the
                // window stays open until RegisterOkButton is clicked.
                RegisterGrid.Visibility = Visibility.Hidden;
                RegisterOkGrid.Visibility = Visibility.Visible;
            }
            else
            {
                ByHttpClient.HandleErrorMessage(result, this, true);
            }
        }

        /// <summary>
        /// 回到登录界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegisterOkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // GoBack does not read its arguments, so nulls are passed.
            GoBack(null, null);
        }

        /// <summary>
        /// 查看软件许可协议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LicenseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Shown modally with this window as owner, so the form is blocked until the licence
            // window closes.
            new LicenseWindow(this).ShowDialog();
        }

        /// <summary>
        /// 推荐人
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Referrer_OnChecked(object sender, RoutedEventArgs e)
        {
            // The list is loaded once. After a successful fill, later checks reuse it. If the
            // fetch failed, the list stays empty and the next check tries again.
            if (ReferrerComboBox.HasItems) return;

            // str holds the service base address, and referUrl holds the referrer list address.
            // Both are filled in from config, then from the service, then from fixed defaults.
            string str = "";
            string referUrl = "";

            try
            {
                // Reads config.xml beside the executable. A missing file or invalid XML is logged
                // and falls through to the defaults below.
                XDocument xDocument = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "config.xml");
                XElement rootElement = xDocument.Root;
                if (rootElement != null)
                {
                    XElement urlElement = rootElement.Element("url");
                    if (urlElement != null)
                    {
                        string urlValue = urlElement.Value;
                        if (!string.IsNullOrWhiteSpace(urlValue))
                        {
                            str = urlValue;
                        }
                    }

                    XElement referrerUrlElement = rootElement.Element("referrer_url");
                    if (referrerUrlElement != null)
                    {
                        string referrerUrl = referrerUrlElement.Value;
                        if (!string.IsNullOrWhiteSpace(referrerUrl))
                        {
                            referUrl = referrerUrl;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }

            // Without a configured url element, a fixed base address is used for the platform
            // lookup.
            if (string.IsNullOrWhiteSpace(str))
            {
                str = "https://service.example";
            }

            try
            {
                // If the platform lookup answers "1", its register_referrer_url replaces any
                // configured address. A missing key throws KeyNotFoundException, which is caught
                // and logged like a network failure.
                Result<Dictionary<string, string>> r = ByHttpClient.GetWithoutToken<Dictionary<string, string>>(str + "/api/platform/urls");
                if (r.Code == "1")
                {
                    referUrl = r.Data["register_referrer_url"];
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }

            // 如果地址为空则再取默认地址
            if (string.IsNullOrWhiteSpace(referUrl))
            {
                // Last fallback, used when neither the config file nor the platform lookup gave an
                // address.
                referUrl = "https://admin.example/api/platform/users/referrers";
            }

            // A reply other than "1" leaves the combo box empty, and RegisterButton_OnClick then
            // blocks with the select-referrer message.
            Result<List<ReferrerModel>> result = ByHttpClient.GetWithoutToken<List<ReferrerModel>>(referUrl);
            if (result.Code == "1")
            {
                ReferrerComboBox.ItemsSource = result.Data;
            }
        }

        /// <summary>
        /// Target type for the deserialized referrer list, where each entry carries a UserCode.
        /// </summary>
        private class ReferrerModel
        {
            public string UserCode { get; set; }
        }

        /// <summary>
        /// 关闭注册窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegisterWindow_OnClosed(object sender, EventArgs e)
        {
            // Ends the whole process with exit code 0. GoBack avoids this by unsubscribing before
            // it closes the window.
            Environment.Exit(0);
        }
    }
}
