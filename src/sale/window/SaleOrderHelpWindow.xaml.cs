/*
 * Help window bound to an owner that closes and refocuses the owner when its shadow backdrop is
 * clicked.
 */
using System.Windows;
using System.Windows.Input;

namespace NordeTec.sale.window {
    /// <summary>
    /// SaleOrderHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SaleOrderHelpWindow : Window {
        public SaleOrderHelpWindow(Window owner) {
            InitializeComponent();
            this.Owner = owner;
        }

        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e) {
            // Only a mouse-up whose source is ShadowGrid itself closes the window, so clicks on
            // elements inside it leave it open.
            if (Equals(e.Source, ShadowGrid)) {
                this.Owner.Activate();
                this.Close();
            }
        }
    }
}
