/*
 * A CheckBox subclass whose static constructor points its default style key at its own type, so
 * WPF looks up a theme style keyed by ByCheckBox2 instead of the CheckBox one.
 */
using System.Windows;
using System.Windows.Controls;

namespace NordeTec.customize {
    /// <summary>
    ///     自定义复选框
    /// </summary>
    public class ByCheckBox2 : CheckBox {
        /// <summary>
        ///     静态构造
        /// </summary>
        static ByCheckBox2() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ByCheckBox2),
                new FrameworkPropertyMetadata(typeof (ByCheckBox2)));
        }
    }
}
