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
            return text != null && Regex.IsMatch(text, "^[a-zA-Z][a-zA-Z0-9]{5,19}$");
        }

        public static bool NatureNumberCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^[0-9]+$");
        }

        public static bool NatureNumberAndLetterCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^[a-zA-Z0-9]+$");
        }
    }
}
