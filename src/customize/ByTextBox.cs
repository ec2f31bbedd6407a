using System.Windows.Controls;

namespace NordeTec.customize {
    /// <summary>
    ///     自定义文本框
    /// </summary>
    public class ByTextBox : TextBox {
    }
}
