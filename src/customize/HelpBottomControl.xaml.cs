/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace NordeTec.customize {
    public partial class HelpBottomControl : UserControl {
        public HelpBottomControl() {
            InitializeComponent();
        }
    }
}
