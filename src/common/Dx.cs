/*
 * Converts a money string into uppercase Chinese financial numerals. The integer part is spelled
 * digit by digit with place units inside each four-digit group and group units between groups.
 * Jiao and fen come from the rounded fraction.
 */
using System;
using System.Globalization;
using System.Text;

namespace NordeTec.common
{
    /// <summary>
    /// 金额大写
    /// </summary>
    public static class Dx
    {
        private const string Digits = "零壹贰叁肆伍陆柒捌玖";
        private static readonly string[] Units = { "", "拾", "佰", "仟" };
        /// <summary>
        /// Indexed by position / 4 % 4: position 4 gives 万, 8 gives 亿, 12 gives 万 again.
        /// </summary>
        private static readonly string[] GroupUnits = { "", "万", "亿", "万" };

        /// <summary>
        /// 金额转中文大写，如 "12.50" → "壹拾贰元伍角整"，"-3" → "负叁元整"；不是数字时返回空字符串
        /// </summary>
        public static string MoneyToUpper(string money)
        {
            decimal value;
            // NumberStyles.Number allows thousands separators and a sign, so "-1,234.5" parses.
            if (!decimal.TryParse(money, NumberStyles.Number, CultureInfo.InvariantCulture, out value)) return string.Empty;

            // Rounds half away from zero, so 1.005 becomes 1.01 before splitting.
            value = Math.Round(value, 2, MidpointRounding.AwayFromZero);
            StringBuilder result = new StringBuilder();
            if (value < 0)
            {
                result.Append("负");
                value = -value;
            }

            string integer = decimal.Truncate(value).ToString(CultureInfo.InvariantCulture);
            // For 12.5, 1250 % 100 gives 50, so jiao is 5 and fen is 0.
            int fen = (int)(value * 100 % 100);
            int jiao = fen / 10;
            fen %= 10;

            if (integer != "0")
            {
                // A run of zeros sets the flag, and only the next nonzero digit writes a single 零;
                // trailing zeros write none. For 100005 the result is 壹拾万零伍元.
                bool zero = false;
                bool groupHasDigit = false;
                for (int i = 0; i < integer.Length; i++)
                {
                    int digit = integer[i] - '0';
                    int position = integer.Length - 1 - i;
                    if (digit == 0)
                    {
                        zero = true;
                    }
                    else
                    {
                        if (zero) result.Append('零');
                        zero = false;
                        groupHasDigit = true;
                        result.Append(Digits[digit]).Append(Units[position % 4]);
                    }
                    // 每四位一节：节里有数字时加 万/亿
                    if (position % 4 == 0 && position > 0)
                    {
                        if (groupHasDigit) result.Append(GroupUnits[position / 4 % 4]);
                        groupHasDigit = false;
                    }
                }
                result.Append('元');
            }

            if (jiao == 0 && fen == 0)
            {
                if (integer == "0") result.Append("零元");
                result.Append('整');
                return result.ToString();
            }
            if (jiao != 0)
            {
                result.Append(Digits[jiao]).Append('角');
            }
            if (fen != 0)
            {
                // Fills the gap left by a missing jiao, e.g. 3.05 gives 叁元零伍分 while 0.05 gives
                // just 伍分.
                if (jiao == 0 && integer != "0") result.Append('零');
                result.Append(Digits[fen]).Append('分');
            }
            else
            {
                result.Append('整');
            }
            return result.ToString();
        }
    }
}
