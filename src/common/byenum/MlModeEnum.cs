/*
 * Fixed set of modes, each a read-only triple of byte code, name string and description, exposed
 * as five static instances built through a private constructor so no others exist. Unlike the
 * other enum-like classes here, it has no setters and no lookup from code back to instance.
 */
namespace NordeTec.common.byenum
{
    public class MlModeEnum
    {
        public const string ML_MODE_BML = "BML";
        public const string ML_MODE_MYJF = "MYJF";
        public const string ML_MODE_MJF = "MJF";
        public const string ML_MODE_MF = "MF";
        public const string ML_MODE_FREE = "FREE";
        public const string ML_MODE_MWYJF = "MWYJF";
        public const string ML_MODE_MSYJF = "MSYJF";

        /// <summary>
        /// Codes run 0 to 4 but are declared out of order: BML 0, MF 1, MJF 2, MYJF 3, FREE 4;
        /// these bytes are what Code returns, so anything comparing against Code depends on them
        /// staying fixed.
        /// </summary>
        public const byte ML_MODE_BML_CODE = 0;
        public const byte ML_MODE_FREE_CODE = 4;
        public const byte ML_MODE_MYJF_CODE = 3;
        public const byte ML_MODE_MJF_CODE = 2;
        public const byte ML_MODE_MF_CODE = 1;

        byte _code;
        string _name;
        string _desc;

        MlModeEnum(byte code, string name,string desc)
        {
            this._code = code;
            this._name = name;
            this._desc = desc;
        }

        public byte Code
        {
            get
            {
                return _code;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Desc
        {
            get
            {
                return _desc;
            }
        }


        public static readonly MlModeEnum BML = new MlModeEnum(ML_MODE_BML_CODE, ML_MODE_BML, "不抹零");
        public static readonly MlModeEnum MYJF = new MlModeEnum(ML_MODE_MYJF_CODE, ML_MODE_MYJF, "抹元角分");
        public static readonly MlModeEnum MJF = new MlModeEnum(ML_MODE_MJF_CODE, ML_MODE_MJF, "抹角分");
        public static readonly MlModeEnum MF = new MlModeEnum(ML_MODE_MF_CODE, ML_MODE_MF, "抹分");
        public static readonly MlModeEnum FREE = new MlModeEnum(ML_MODE_FREE_CODE, ML_MODE_FREE, "自由抹零");
    }
}
