/*
 * As an extension method it also works on a null reference, which returns null.
 */
namespace NordeTec.common.utils
{
    public static class StringUtils
    {
        /// <summary>
        /// 空白文本返回 null，否则去掉首尾空白
        /// </summary>
        public static string GetNullIfNullOrWhiteSpaceAndTrim(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }
    }
}
