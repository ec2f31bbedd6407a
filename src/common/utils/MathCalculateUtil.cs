using System;

namespace NordeTec.common.utils
{
    /// <summary>
    /// 数值计算与显示
    /// </summary>
    public static class MathCalculateUtil
    {
        /// <summary>
        /// 四舍五入到 decimals 位小数，并且总是显示 decimals 位小数，如 12.5 → "12.50"
        /// </summary>
        public static string RoundAsStringWithDecimalExactly(decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals);
        }

        /// <summary>
        /// 按格式显示，如 ToString(2.50m, "0.####") → "2.5"
        /// </summary>
        public static string ToString(decimal value, string format)
        {
            return value.ToString(format);
        }
    }
}
