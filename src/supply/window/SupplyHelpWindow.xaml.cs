/*
 * Help overlay that closes and returns focus to its owner when the mouse is released on
 * ShadowGrid.
 */
using System.Windows;
using System.Windows.Input;

namespace NordeTec.supply.window {
    public partial class SupplyHelpWindow {
        public SupplyHelpWindow(Window owner) {
            InitializeComponent();
            Owner = owner;
        }

        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e) {
            if (Equals(e.Source, ShadowGrid)) {
                Owner.Activate();
                Close();
            }
        }
    }
}
