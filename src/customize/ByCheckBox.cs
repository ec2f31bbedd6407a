using System.Windows.Controls;

namespace NordeTec.customize {
    /// <summary>
    ///     自定义复选框
    /// </summary>
    public class ByCheckBox : CheckBox {
    }
}
