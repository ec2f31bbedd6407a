/*
 * Asks for a description in a modal dialog and reports it through the ZfButtonClick delegate. The
 * reuse flag is false for the right button and true for the center button, while cancel and close
 * only close. ShowDialog places a shade window between the caller's window and this dialog, and
 * DoClose activates the caller's window and closes both.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NordeTec.main.window;

namespace NordeTec.confirm.window {
    /// <summary>
    ///     ZfWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ZfWindow : Window {
        public delegate void ZfButtonClickEvent(string desc,bool reuse);
        public ZfButtonClickEvent ZfButtonClick;

        private ShadeWindow _shadeWindow;

        /// <summary>
        /// confirmMessage is shown as the prompt; the size follows BasicFontSize, so 14 gives 322 ×
        /// 224.
        /// </summary>
        public ZfWindow(string confirmMessage, Window owner) {
            InitializeComponent();
            ConformMsgTextBlock.Text = confirmMessage;
            Owner = owner;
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
            // Closes before invoking, so the handler runs after the dialog and shade are closed;
            // the description may be empty.
            DoClose();
            ZfButtonClick?.Invoke(DescriptionTextBox.Text,false);
        }

        /// <summary>
        ///     显示窗体
        /// </summary>
        public new void ShowDialog() {
            _shadeWindow = new ShadeWindow();
            _shadeWindow.Owner = Owner;
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }
        /// <summary>
        ///     关闭本身及父窗体
        /// </summary>
        private void DoClose() {
            // Owner.Owner is the caller's window only after ShowDialog has set Owner to the shade.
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

        private void Window_OnLoaded(object sender, RoutedEventArgs e) {
            
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e) {
            
        }

        private void CenterButton_Click(object sender, RoutedEventArgs e) {
            DoClose();
            ZfButtonClick?.Invoke(DescriptionTextBox.Text, true);
        }
    }
}
