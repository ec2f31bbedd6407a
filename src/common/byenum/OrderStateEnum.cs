/*
 * Pairs five int constants with one shared instance each, so code can compare raw values read from
 * data or pass typed instances. Code returns the wrapped value, and the private constructor allows
 * no other instances.
 */
namespace NordeTec.common.byenum
{
    /// <summary>
    /// 订单状态
    /// </summary>
    public class OrderStateEnum
    {
        /// <summary>
        /// 成交
        /// </summary>
        public const int Normal_Code = 1;
        /// <summary>
        /// 拒绝
        /// </summary>
        public const int Rejected_Code = 0;
        /// <summary>
        /// 计算
        /// </summary>
        public const int Calculated_Code = 2;
        /// <summary>
        /// 询价
        /// </summary>
        public const int Xj_Code = 3;
        /// <summary>
        /// 单号已被修改
        /// </summary>
        public const int Modified_Code = 9;

        /// <summary>
        /// The values used are 0, 1, 2, 3 and 9. Because they are not contiguous, a state cannot be
        /// found by index or arithmetic, and 9 must be matched explicitly.
        /// </summary>
        public static readonly OrderStateEnum Normal = new OrderStateEnum(Normal_Code);
        public static readonly OrderStateEnum Rejected = new OrderStateEnum(Rejected_Code);
        public static readonly OrderStateEnum Calculated = new OrderStateEnum(Calculated_Code);
        public static readonly OrderStateEnum Xj = new OrderStateEnum(Xj_Code);
        public static readonly OrderStateEnum Modified = new OrderStateEnum(Modified_Code);

        private int _code;

        private OrderStateEnum(int code)
        {
            _code = code;
        }

        public int Code
        {
            get
            {
                return _code;
            }
        }
    }
}
