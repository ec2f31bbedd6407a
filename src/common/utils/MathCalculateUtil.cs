using System;

namespace NordeTec.common.utils
{
    /// <summary>
    /// 数值计算与显示
    /// </summary>
    public static class MathCalculateUtil
    {
        /// <summary>
        /// 四舍五入到 decimals 位小数
        /// </summary>
        public static decimal Round(decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 四舍五入到 decimals 位小数，并去掉末尾的 0，如 12.50 → "12.5"
        /// </summary>
        public static string RoundAsString(decimal value, int decimals)
        {
            return Round(value, decimals).ToString("0.##########");
        }

        /// <summary>
        /// 四舍五入到 decimals 位小数，并且总是显示 decimals 位小数，如 12.5 → "12.50"
        /// </summary>
        public static string RoundAsStringWithDecimalExactly(this decimal value, int decimals)
        {
            return Round(value, decimals).ToString("F" + decimals);
        }

        /// <summary>
        /// 按格式显示，如 ToString(2.50m, "0.####") → "2.5"；null 时返回 null
        /// </summary>
        public static string ToString(decimal? value, string format)
        {
            return value?.ToString(format);
        }
    }
}
