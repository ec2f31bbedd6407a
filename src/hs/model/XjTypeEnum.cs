/*
 * Gives three states both as int constants and as static instances pairing each code with a
 * description. The private constructor limits instances to these three, and AllOrder, HasHs and
 * HasXj reuse codes 1, 2 and 3 of the matching constants.
 */
namespace NordeTec.hs.model
{
    public class XjTypeEnum
    {
        public const int AllOrderType = 1;
        public const int HasHsType = 2;
        public const int HasXjType = 3;
        private int _code;
        private string _desc;

        private XjTypeEnum(int code, string desc)
        {
            _code = code;
            _desc = desc;
        }

        public static XjTypeEnum AllOrder = new XjTypeEnum(1, "全部状态");

        public static XjTypeEnum HasHs = new XjTypeEnum(2, "已核算");

        public static XjTypeEnum HasXj = new XjTypeEnum(3, "未核算");

        public int Code
        {
            get
            {
                return _code;
            }
        }

        public string Desc
        {
            get
            {
                return _desc;
            }
        }
    }
}
