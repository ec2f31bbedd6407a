/*
 * Help window that closes and hands focus back to its owner when a click lands directly on the
 * ShadowGrid backdrop.
 */
using System.Windows;
using System.Windows.Input;

namespace NordeTec.supply.window
{
    /// <summary>
    /// SupplierListHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplierListHelpWindow : Window
    {
        public SupplierListHelpWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks on content inside the grid report another source, so they leave the window
            // open.
            if (object.Equals(e.Source, ShadowGrid))
            {
                Owner.Activate();
                Close();
            }
        }
    }
}
