/*
 * Shows a window attached to the given owner, which closes and hands focus back to that owner when
 * a mouse button is released on ShadowGrid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NordeTec.sale.window
{
    /// <summary>
    /// 备单助手页面
    /// </summary>
    public partial class BdSaleHelpWindow : Window
    {
        public BdSaleHelpWindow(Window owner)
        {
            InitializeComponent();
            this.Owner = owner;
        }

        private void PrintHelpWindow_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a release whose routed source is ShadowGrid itself closes the window; releases
            // sourced from other elements are ignored.
            if (Equals(e.Source,ShadowGrid))
            {
                Owner.Activate();
                this.Close();
            }
        }
    }
}
