/*
 * A help window bound to an owner window; it closes and returns focus to the owner when its shadow
 * backdrop is clicked.
 */
using System.Windows;
using System.Windows.Input;

namespace NordeTec.sale.window
{
    public partial class BackSaleHelpWindow
    {
        public BackSaleHelpWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }


        private void PrintHelpWindow_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks on the help content leave the window open.
            if (Equals(e.Source, ShadowGrid))
            {
                Owner.Activate();
                this.Close();
            }
        }
    }
}
