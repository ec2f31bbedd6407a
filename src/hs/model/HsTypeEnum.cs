/*
 * Pairs each type code with a description. The int constants give the plain codes, and the two
 * static instances, built through the private constructor, carry code and text together. Batch
 * uses code 1 like FreeType, and ProductUnit uses code 2 like ProductUnitType.
 */
namespace NordeTec.hs.model
{
    public class HsTypeEnum
    {
        //by product unit
        public const int ProductUnitType = 2;
        //by batch
        public const int FreeType = 1;
        private int _code;
        private string _desc;

        private HsTypeEnum(int code, string desc)
        {
            _code = code;
            _desc = desc;
        }

        public int Code
        {
            get
            {
                return _code;
            }
        }

        public static HsTypeEnum ProductUnit = new HsTypeEnum(2, "按数量");

        public static HsTypeEnum Batch = new HsTypeEnum(1, "按批次");

        public string Desc
        {
            get
            {
                return _desc;
            }
        }
    }
}
