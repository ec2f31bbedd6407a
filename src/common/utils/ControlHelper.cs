/*
 * Searches a WPF visual tree depth-first for controls of a given type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace NordeTec.common.utils
{
    public static class ControlHelper
    {
        /// <summary>
        /// 按可视树顺序查找 T 类型的子控件；name 不为空时只要同名的
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj, string name = "") where T : FrameworkElement
        {
            var childList = new List<T>();
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                // An empty or null name matches every T.
                if (child is T t && (string.IsNullOrEmpty(name) || t.Name == name))
                {
                    childList.Add(t);
                }
                // Recursion also enters the children of matching controls, so nested matches
                // follow their ancestor in the list. Elements not yet in the visual tree are not
                // found.
                childList.AddRange(GetChildObjects<T>(child, name));
            }
            return childList;
        }
    }
}
