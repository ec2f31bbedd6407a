/*
 * Confirms an amount in a modal dialog. The user picks a payment-mode button, enters a description
 * and toggles printing. ConfirmButtonClick then receives the selected button's Uid, the amount,
 * the description and the print flag. The payment-mode buttons behave as a single-choice group by
 * swapping brushes, with PayModeXj preselected. The print check box starts from PrintConfig under
 * one of two keys chosen by the VIP flag and writes each later toggle back to that key. Showing
 * and closing use the same shade-window owner chain as SetPasswordWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NordeTec.common.utils;
using NordeTec.customize;
using NordeTec.main.window;
using NordeTec.print.model;

namespace NordeTec.confirm.window {
    /// <summary>
    ///     TkConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TkConfirmWindow : Window {
        /// <summary>
        /// Static brushes shared by every instance of this window; each colour channel is written
        /// as an offset from 213, e.g. 213 + 40 = 253.
        /// </summary>
        private static readonly SolidColorBrush SelectedBorderBrush =
            new SolidColorBrush(Color.FromRgb(213 + 40, 213 - 125, 213 - 117));

        private static readonly SolidColorBrush SelectedBackground =
            new SolidColorBrush(Color.FromRgb(213 + 42, 213 + 24, 213 + 25));

        private static readonly SolidColorBrush UnSelectedBorderBrush =
            new SolidColorBrush(Color.FromRgb(213 - 21, 213 - 21, 213 - 21));

        private static readonly SolidColorBrush UnSelectedBackground =
            new SolidColorBrush(Color.FromRgb(213 + 41, 213 + 41, 213 + 41));

        public delegate void ConfirmButtonClickEvent(string payMode, decimal money, string desc, bool isPrint);

        /// <summary>
        /// A public field rather than a constructor argument, so callers must assign it before
        /// ShowDialog; when it is unassigned, confirming only closes the dialog.
        /// </summary>
        public ConfirmButtonClickEvent ConfirmButtonClick;
        /// <summary>
        /// Holds the highlighted payment-mode button, whose Uid becomes the payMode argument on
        /// confirm; it is set in the constructor and only replaced by another button, so it is
        /// never null.
        /// </summary>
        private ByButton _selectPayModeButton;
        private readonly bool _isVip;
        private readonly string _id;
        private readonly decimal _money;

        private ShadeWindow _shadeWindow;

        public TkConfirmWindow(Window owner, decimal money, bool isVip,string id) {
            InitializeComponent();
            Owner = owner;
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            _isVip = isVip;
            _id = id;
            // With a BasicFontSize of 14, the window is 392 × 280.
            Width  = fontSize * 28;
            Height = fontSize * 20;
            _money = money;
            // The display is rounded to exactly two decimals, but the delegate receives the
            // unrounded _money.
            MoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2);
            _selectPayModeButton = PayModeXj;
            _selectPayModeButton.BorderBrush = SelectedBorderBrush;
            _selectPayModeButton.Background = SelectedBackground;
            // Non-VIP mode changes the title here and the PrintConfig key used in InitPrint.
            if (!isVip) {
                TitleTextBlock.Text = "平账";
            }
        }

        /// <summary>
        ///     拖动窗体
        /// </summary>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        /// <summary>
        ///     取消按钮
        /// </summary>
        private void LeftButton_Click(object sender, RoutedEventArgs e) {
            DoClose();
        }

        /// <summary>
        ///     确定按钮
        /// </summary>
        private void RightButton_Click(object sender, RoutedEventArgs e) {
            // Closes first, so the callback runs after the shade is gone; an indeterminate check
            // box counts as not printing.
            DoClose();
            ConfirmButtonClick?.Invoke(_selectPayModeButton.Uid, _money, DescriptionTextBox.Text, PrintCheckBox.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        ///     显示窗体
        /// </summary>
        public new void ShowDialog() {
            _shadeWindow = new ShadeWindow {Owner = Owner};
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        ///     关闭本身及父窗体
        /// </summary>
        private void DoClose() {
            // Owner.Owner is the caller's window only after ShowDialog has replaced Owner with the
            // shade.
            var parentNode = Owner.Owner;
            if (parentNode != null) {
                parentNode.Activate();
            }

            Close();
            Owner.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e) {
            DoClose();
        }

        /// <summary>
        ///     支付方式切换事件
        /// </summary>
        private void PayMode_Button_Click(object sender, RoutedEventArgs e) {
            // The sender must be a ByButton or the cast throws. Clicking the selected button does
            // nothing; otherwise the highlight moves from the old button to the new one, so
            // exactly one stays highlighted.
            var radio = (ByButton) sender;
            if (_selectPayModeButton == radio) {
                return;
            }

            radio.BorderBrush = SelectedBorderBrush;
            radio.Background = SelectedBackground;
            _selectPayModeButton.BorderBrush = UnSelectedBorderBrush;
            _selectPayModeButton.Background = UnSelectedBackground;
            _selectPayModeButton = radio;
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e) {
            // Any key event that occurs while Return is down confirms immediately, with no checks.
            if (Keyboard.IsKeyDown(Key.Return)) {
                RightButton_Click(null, null);
            }
        }

        private void TkConfirmWindow_OnLoaded(object sender, RoutedEventArgs e) {
            InitPrint();
        }

        private void InitPrint() {
            // The stored value is applied before the handlers are attached, so loading it does not
            // write it back to PrintConfig; the key depends on the VIP flag.
            PrintCheckBox.IsChecked = PrintConfig.IsPrintFunc(_isVip? "print_vip_js": "print_supplier_js");
            PrintCheckBox.Checked+=PrintCheckBox_OnChecked;
            PrintCheckBox.Unchecked+=PrintCheckBox_OnUnchecked;
        }

        private void PrintCheckBox_OnChecked(object sender, RoutedEventArgs e) {
            // "1" and "0" are the on and off values stored under the key for this mode.
            PrintConfig.Set(_isVip ? "print_vip_js" : "print_supplier_js", "1");
        }
        private void PrintCheckBox_OnUnchecked(object sender, RoutedEventArgs e) {
            PrintConfig.Set(_isVip ? "print_vip_js" : "print_supplier_js", "0");
        }
    }
}
