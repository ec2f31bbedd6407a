/*
 * Registers IconText, an attached string property that any element can carry, defaulting to an
 * empty string, with the static Get and Set accessors that XAML uses to read and write it.
 */
using System.Windows;

namespace NordeTec.customize {
    /// <summary>
    ///     下拉框附加属性
    /// </summary>
    public class ComboBoxHelper : DependencyObject {
        public static readonly DependencyProperty IconTextProperty =
            DependencyProperty.RegisterAttached("IconText",
                typeof (string),
                typeof (ComboBoxHelper),
                new UIPropertyMetadata(""));

        public static string GetIconText(DependencyObject obj) {
            return (string) obj.GetValue(IconTextProperty);
        }

        public static void SetIconText(DependencyObject obj, string value) {
            obj.SetValue(IconTextProperty, value);
        }
    }
}
