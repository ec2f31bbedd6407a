/*
 * Shows the license agreement as a window owned by the given window; the header can be dragged to
 * move it, and the close button closes it.
 */
using System.Windows;
using System.Windows.Input;

namespace NordeTec.login.window {
    /// <summary>
    ///     软件使用许可协议
    /// </summary>
    public partial class LicenseWindow : Window {
        public LicenseWindow(Window owner) {
            InitializeComponent();
            Owner = owner;
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
