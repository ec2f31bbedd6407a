/*
 * A help window that closes when the mouse is released over its ShadowGrid backdrop, then
 * reactivates its owner.
 */
using System.Windows;
using System.Windows.Input;

namespace NordeTec.sz.window {
    public partial class SzHelpWindow : Window {
        public SzHelpWindow(Window owner) {
            InitializeComponent();
            Owner = owner;
        }

        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e) {
            if (!Equals(e.Source, ShadowGrid)) return;
            Close();
            Owner.Activate();
        }
    }
}
