/*
 * A modal confirmation dialog with a free-text description. ShowDialog first shows a ShadeWindow
 * over the original owner and re-parents the dialog to it. The cancel, close and confirm paths all
 * go through DoClose, which closes both the dialog and the shade. The text reaches the caller only
 * through SubmitButtonClick.
 */
using System.Windows;
using System.Windows.Input;
using NordeTec.main.window;

namespace NordeTec.confirm.window {
    /// <summary>
    ///     ConfirmWithDescriptionWindow.xaml 的交互逻辑：确认操作并填写备注
    /// </summary>
    public partial class ConfirmWithDescriptionWindow : Window {
        public delegate void SubmitButtonClickEvent(string desc);
        public SubmitButtonClickEvent SubmitButtonClick;

        private ShadeWindow _shadeWindow;

        public ConfirmWithDescriptionWindow(string confirmMessage, Window owner) {
            InitializeComponent();
            ConformMsgTextBlock.Text = confirmMessage;
            Owner = owner;
            // The size scales with the BasicFontSize application resource, which must be a boxed
            // double; a missing key or another type throws on the cast.
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 23;
            Height = fontSize * 16;
            DescriptionTextBox.Focus();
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
            DoClose();
            // Invoked after DoClose, so the handler runs with the dialog and shade already closed.
            SubmitButtonClick?.Invoke(DescriptionTextBox.Text);
        }

        /// <summary>
        ///     显示窗体
        /// </summary>
        public new void ShowDialog() {
            _shadeWindow = new ShadeWindow();
            _shadeWindow.Owner = Owner;
            _shadeWindow.Show();
            // Must precede base.ShowDialog: DoClose relies on Owner being the shade and
            // Owner.Owner being the original window.
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        ///     关闭本身及父窗体
        /// </summary>
        private void DoClose() {
            var parentNode = Owner.Owner;
            if (parentNode != null) {
                // Returns focus to the original window before the shade disappears.
                parentNode.Activate();
            }

            Close();
            Owner.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e) {
            DoClose();
        }
    }
}
