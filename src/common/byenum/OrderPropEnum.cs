/*
 * Pairs three byte constants with one shared instance each, so callers can compare raw byte codes
 * or pass typed instances. Code returns the wrapped byte, and the private constructor allows no
 * other instances.
 */
namespace NordeTec.common.byenum
{
    /// <summary>
    /// 订单属性
    /// </summary>
    public class OrderPropEnum
    {
        /// <summary>
        /// 正常
        /// </summary>
        public const byte Normal_Code = 1;
        /// <summary>
        /// 正常修改
        /// </summary>
        public const byte Modified_Code = 2;
        /// <summary>
        /// 补单
        /// </summary>
        public const byte Bd_Code = 3;

        /// <summary>
        /// Each instance wraps the constant of the same name, so Normal.Code equals Normal_Code,
        /// which is 1.
        /// </summary>
        public static readonly OrderPropEnum Normal = new OrderPropEnum(Normal_Code);
        public static readonly OrderPropEnum Modified = new OrderPropEnum(Modified_Code);
        public static readonly OrderPropEnum Bd = new OrderPropEnum(Bd_Code);

        private readonly byte _code;

        private OrderPropEnum(byte code)
        {
            _code = code;
        }

        public byte Code
        {
            get
            {
                return _code;
            }
        }
    }
}
