/*
 * Copies property values between two objects by reflection, matching the properties by name.
 */
using System.Linq;
using NordeTec.common.annotation;

namespace NordeTec.common.utils
{
    public static class BeanUtils
    {
        /// <summary>
        /// 把 source 的公共属性值复制到 target 的同名属性上 (标注 IgnoreCopy 的属性除外)
        /// </summary>
        public static void CopyProperties(object source, object target)
        {
            if (source == null || target == null) return;
            foreach (var sp in source.GetType().GetProperties())
            {
                // Skips write-only properties, indexers and properties marked IgnoreCopy,
                // including an inherited mark.
                if (!sp.CanRead || sp.GetIndexParameters().Length > 0 || sp.GetCustomAttributes(typeof(IgnoreCopy), true).Any()) continue;
                var tp = target.GetType().GetProperty(sp.Name);
                // The target property must exist, be writable and accept the source type: int into
                // int? is copied, but int? into int is skipped.
                if (tp == null || !tp.CanWrite || !tp.PropertyType.IsAssignableFrom(sp.PropertyType)) continue;
                tp.SetValue(target, sp.GetValue(source, null), null);
            }
        }
    }
}
