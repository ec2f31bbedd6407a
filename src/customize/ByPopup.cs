using System.Windows.Controls.Primitives;

namespace NordeTec.customize {
    /// <summary>
    ///     自定义弹出层
    /// </summary>
    public class ByPopup : Popup {
    }
}
