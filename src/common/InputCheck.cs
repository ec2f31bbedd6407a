/*
 * Validates and normalizes text typed into input fields using anchored regular expressions. Every
 * check returns false for null.
 */
using System.Text.RegularExpressions;

namespace NordeTec.common
{
    public static class InputCheck
    {
        /// <summary>
        /// 11 位手机号，1 开头
        /// </summary>
        public static bool MobilePhoneCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^1[0-9]{10}$");
        }

        /// <summary>
        /// 账号：字母开头，字母和数字组合，6-20 位
        /// </summary>
        public static bool UserNameCheck(string text)
        {
            // One leading letter plus 5 to 19 letters or digits gives the 6 to 20 length.
            return text != null && Regex.IsMatch(text, "^[a-zA-Z][a-zA-Z0-9]{5,19}$");
        }

        public static bool NatureNumberCheck(string text)
        {
            // The + needs at least one digit, so an empty string fails. Only ASCII digits pass.
            return text != null && Regex.IsMatch(text, "^[0-9]+$");
        }

        public static bool NatureNumberAndLetterCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^[a-zA-Z0-9]+$");
        }

        /// <summary>
        /// 输入框中的数字：只保留数字和第一个小数点，"." 开头时补 0，如 "1a2.3.4" → "12.34"
        /// </summary>
        public static string MakeDecimalValue(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            var value = Regex.Replace(text, "[^0-9.]", "");
            var point = value.IndexOf('.');
            // Keeps the first point and strips the later ones, e.g. "1.2.3" becomes "1.23"; a
            // trailing point as in "5." stays.
            if (point >= 0) value = value.Substring(0, point + 1) + value.Substring(point + 1).Replace(".", "");
            return value.StartsWith(".") ? "0" + value : value;
        }
    }
}
