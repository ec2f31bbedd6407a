/*
 * A modal message box whose title follows MessageType and whose cancel and close buttons can be
 * hidden. ShowDialog can put a ShadeWindow over the owner, optionally fitted inside it with a gap,
 * re-parent the box to that shade and close the shade when the box closes. Enter acts as confirm
 * and Escape closes. Only confirm invokes ConfirmButtonClick, and it does so after closing.
 */
using System.Windows;
using System.Windows.Input;
using NordeTec.main.window;

namespace NordeTec.confirm.window {
    /// <summary>
    ///     MessageWindow.xaml 的交互逻辑：提示框，Choice 时可取消
    /// </summary>
    public partial class MessageWindow : Window {
        public delegate void ConfirmButtonClickEvent();
        public ConfirmButtonClickEvent ConfirmButtonClick;

        private ShadeWindow _shadeWindow;

        /// <param name="message">提示内容</param>
        /// <param name="showCancel">是否显示取消按钮</param>
        /// <param name="showClose">是否显示右上角关闭按钮</param>
        /// <param name="owner">父窗体</param>
        /// <param name="type">提示类型</param>
        public MessageWindow(string message, bool showCancel, bool showClose, Window owner, MessageType type = MessageType.Info) {
            InitializeComponent();
            MessageTextBlock.Text = message;
            // Info, and any value without its own case, gets the default title.
            switch (type) {
                case MessageType.Success:
                    TitleTextBlock.Text = "成功";
                    break;
                case MessageType.Warning:
                    TitleTextBlock.Text = "警告";
                    break;
                case MessageType.Error:
                    TitleTextBlock.Text = "错误";
                    break;
                case MessageType.Choice:
                    TitleTextBlock.Text = "确认";
                    break;
                default:
                    TitleTextBlock.Text = "提示";
                    break;
            }
            CancelButton.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;
            CloseButton.Visibility = showClose ? Visibility.Visible : Visibility.Collapsed;
            Owner = owner;
        }

        /// <summary>
        ///     显示窗体
        /// </summary>
        /// <param name="shadowInOwner">阴影是否在Owner内</param>
        /// <param name="withShade">是否显示阴影</param>
        /// <param name="shadowGap">阴影与Owner的间距</param>
        public void ShowDialog(bool shadowInOwner = false, bool withShade = true, double shadowGap = 0) {
            // Without an owner, or when withShade is false, the box is shown plainly.
            if (withShade && Owner != null) {
                _shadeWindow = new ShadeWindow {Owner = Owner};
                if (shadowInOwner) {
                    // Normal state makes the explicit position and size below take effect.
                    _shadeWindow.WindowState = WindowState.Normal;
                    // The gap is split between the sides: with a gap of 20 on an 800×600 owner,
                    // the shade is 780×580 and offset 10 from the owner's top-left.
                    _shadeWindow.Top = Owner.Top + shadowGap / 2;
                    _shadeWindow.Left = Owner.Left + shadowGap / 2;
                    _shadeWindow.Width = Owner.ActualWidth - shadowGap;
                    _shadeWindow.Height = Owner.ActualHeight - shadowGap;
                }
                _shadeWindow.Show();
                Owner = _shadeWindow;
                // Subscribed on each call, so the shade closes however the box closes, including
                // Escape and the close button.
                Closed += (s, e) => _shadeWindow.Close();
            }
            base.ShowDialog();
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        ///     取消按钮
        /// </summary>
        private void LeftButton_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        ///     确定按钮
        /// </summary>
        private void RightButton_Click(object sender, RoutedEventArgs e) {
            Close();
            ConfirmButtonClick?.Invoke();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                // Passes nulls because the handler ignores its arguments.
                RightButton_Click(null, null);
            } else if (e.Key == Key.Escape) {
                Close();
            }
        }

        /// <summary>
        ///     确定按钮的文字
        /// </summary>
        public string ConfirmButtonText {
            // Write-only; it changes the confirm button's caption and should be set before
            // ShowDialog.
            set { ConfirmButton.Content = value; }
        }
    }
}
