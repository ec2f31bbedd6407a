/*
 * Collects a new password twice in a modal dialog and checks that both entries are non-blank, at
 * least 6 characters long and equal. When all checks pass, it hands the result of
 * Md5Utils.Md5Encrypt to the caller's delegate. ShowDialog first shows a ShadeWindow owned by the
 * caller's window, then makes that shade this dialog's Owner, so the chain runs caller window →
 * shade → dialog. DoClose relies on that chain: it activates the caller's window, closes the
 * dialog and then closes the shade. A failed check shows an info MessageWindow and puts focus back
 * on the offending box without closing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.common.utils;
using NordeTec.main.window;

namespace NordeTec.confirm.window {
    /// <summary>
    ///     SetPasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetPasswordWindow : Window {
        public delegate void ConfirmButtonClickEvent(string password);

        /// <summary>
        /// Invoked only after every check passes and the dialog is closed; when null, confirming
        /// just closes the dialog.
        /// </summary>
        private readonly ConfirmButtonClickEvent _confirmButtonClick;
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// A null, empty or whitespace title keeps the title text defined in the XAML.
        /// </summary>
        public SetPasswordWindow(Window owner, ConfirmButtonClickEvent confirmButtonClick, string title = null) {
            InitializeComponent();
            _confirmButtonClick = confirmButtonClick;
            if (!string.IsNullOrWhiteSpace(title)) {
                TitleLabel.Text = title;
            }
            Owner = owner;
            // The BasicFontSize application resource must exist and be a double, or the cast
            // throws; the window scales from it, so a value of 14 gives a 280 × 189 window.
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 20;
            Height = fontSize * 13.5;
            PasswordTextBox.Focus();
        }

        private void Close_Click(object sender, RoutedEventArgs e) {
            DoClose();
        }

        /// <summary>
        ///     拖动窗体
        /// </summary>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        /// <summary>
        ///     确定按钮
        /// </summary>
        private void RightButton_Click(object sender, RoutedEventArgs e) {
            // Checks run in a fixed order and stop at the first failure: blank password, password
            // shorter than 6, blank confirmation, confirmation shorter than 6, mismatch.
            // Whitespace counts toward length, so "   abc  " (8 characters) passes the length
            // check.
            var password = PasswordTextBox.Password;
            if (string.IsNullOrWhiteSpace(password)) {
                var messageWindow = new MessageWindow("请输入密码！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog(false, true, 0);
                PasswordTextBox.Focus();
                return;
            }

            if (password.Length < 6) {
                var messageWindow = new MessageWindow("密码不能少于6个字符！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog(false, true, 0);
                PasswordTextBox.Focus();
                return;
            }

            var confirmPassword = ConfirmPasswordTextBox.Password;
            if (string.IsNullOrWhiteSpace(confirmPassword)) {
                var messageWindow = new MessageWindow("请确认密码！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog(false, true, 0);
                ConfirmPasswordTextBox.Focus();
                return;
            }

            if (confirmPassword.Length < 6) {
                var messageWindow = new MessageWindow("密码不能少于6个字符！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog(false, true, 0);
                ConfirmPasswordTextBox.Focus();
                return;
            }

            // Ordinal string comparison, reached only when both entries have at least 6
            // characters.
            if (password != confirmPassword) {
                var messageWindow = new MessageWindow("密码和确认密码不一致！", false, false, this, MessageType.Info);
                messageWindow.ShowDialog(false, true, 0);
                ConfirmPasswordTextBox.Focus();
                return;
            }

            // The dialog is closed before the delegate runs, so the callback runs with the
            // caller's window already reactivated.
            var hashPassword = Md5Utils.Md5Encrypt(password);
            DoClose();
            _confirmButtonClick?.Invoke(hashPassword);
        }

        /// <summary>
        ///     取消按钮
        /// </summary>
        private void LeftButton_Click(object sender, RoutedEventArgs e) {
            DoClose();
        }

        /// <summary>
        ///     显示窗体
        /// </summary>
        /// <param name="shadowInOwner">阴影是否在Owner内</param>
        /// <param name="shadowGap">阴影与Owner的间距，主要用于mainWindow</param>
        public new void ShowDialog(bool shadowInOwner = false, double shadowGap = 0) {
            // Owner must already be set by the constructor because the shade takes it over.
            // Without shadowInOwner, the shade keeps its default placement.
            _shadeWindow = new ShadeWindow {Owner = Owner};
            if (shadowInOwner) {
                _shadeWindow.WindowState = WindowState.Normal;
                _shadeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Places the shade 5 units above and left of the owner and makes it 10 units
                // narrower and shorter, each reduced further by half of shadowGap; an owner at
                // Left 100, Width 800 with shadowGap 20 gives Left 85 and Width 780.
                _shadeWindow.Top = Owner.Top - 5 - shadowGap / 2;
                _shadeWindow.Left = Owner.Left - 5 - shadowGap / 2;
                _shadeWindow.Width = Owner.Width - 10 - shadowGap / 2;
                _shadeWindow.Height = Owner.Height - 10 - shadowGap / 2;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            _shadeWindow.Show();
            // DoClose depends on Owner being the shade from here on.
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        ///     关闭本身及父窗体
        /// </summary>
        private void DoClose() {
            // Owner is the shade at this point, so Owner.Owner is the caller's window; activating
            // it before both windows close returns focus to it. This requires ShowDialog to have
            // run.
            var parentNode = Owner.Owner;
            if (parentNode != null) {
                parentNode.Activate();
            }

            Close();
            Owner.Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e) {
            // Tests the live state of the Return key rather than e.Key, and goes through the same
            // validation as the confirm button.
            if (Keyboard.IsKeyDown(Key.Return)) {
                RightButton_Click(null, null);
            }
        }
    }
}
