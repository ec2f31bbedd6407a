using System.Windows.Controls;

namespace NordeTec.customize {
    /// <summary>
    ///     自定义按钮
    /// </summary>
    public class ByButton : Button {
    }
}
