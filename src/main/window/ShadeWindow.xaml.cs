/*
 * A window with no logic of its own; dialogs show it and make it their owner, placing it between
 * themselves and the original owner.
 */
using System.Windows;

namespace NordeTec.main.window {
    /// <summary>
    ///     弹出窗体下面的半透明遮罩
    /// </summary>
    public partial class ShadeWindow : Window {
        public ShadeWindow() {
            InitializeComponent();
        }
    }
}
