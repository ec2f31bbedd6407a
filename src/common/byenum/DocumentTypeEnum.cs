/*
 * Defines the fixed set of document kinds as shared instances, each carrying a lookup code, a
 * prefix, a name and a print title. The private constructor means the static readonly fields below
 * are the only instances, and FromCode maps a code string back to one of them, so callers can
 * compare kinds by reference. The _CODE constants feed both the instances and FromCode's case
 * labels, while the _NAME constants feed each instance's Name. Prefixes and names repeat across
 * kinds; only Code tells kinds apart.
 */
namespace NordeTec.common.byenum
{
    public class DocumentTypeEnum
    {
        /// <summary>
        /// Names are not unique: XT_NAME equals JT_NAME, and the four HY settlement names equal
        /// their GS counterparts, so Name cannot be used to find a kind.
        /// </summary>
        public const string  XS_NAME = "销售";
        public const string  XT_NAME = "退货";
        public const string XSFJ_NAME = "销售作废";
        public const string XTFJ_NAME = "销售退货作废";

        public const string JH_NAME = "上架";
        public const string JT_NAME = "退货";
        public const string JHFJ_NAME = "上架作废";
        public const string JTFJ_NAME = "商品退货作废";

        public const string HYJS_NAME = "结算";
        public const string HYJSFJ_NAME = "结算作废";
        public const string HYXDJS_NAME = "选单结算";
        public const string HYXDJSFJ_NAME = "选单结算作废";
        public const string HYCZ_NAME = "充值";
        public const string HYCZFJ_NAME = "充值作废";
        public const string HYTK_NAME = "退款";
        public const string HYQK_NAME = "历史欠款";
        public const string HYQKFJ_NAME = "欠款作废";

        public const string GSJS_NAME = "结算";
        public const string GSJSFJ_NAME = "结算作废";
        public const string GSXDJS_NAME = "选单结算";
        public const string GSXDJSFJ_NAME = "选单结算作废";
        public const string GSYF_NAME = "预付";
        public const string GSYFFJ_NAME = "预付作废";
        public const string GSTK_NAME = "平账";

        public const string ZC_NAME = "支出";
        public const string SR_NAME = "收入";
        public const string ZCFJ_NAME = "支出作废";
        public const string SRFJ_NAME = "收入作废";

        public const string PD_NAME = "盘点";
        public const string GD_NAME = "挂单";
        public const string GDFJ_NAME = "挂单作废";
        public const string DXHS_NAME = "批次";
        public const string DXHSFJ_NAME = "批次作废";

        public const string DXXJ_NAME = "下架";
        public const string DXXJFJ_NAME = "下架作废";

        public const string DD_NAME = "订单";

        #region 编码

        /// <summary>
        /// Codes must stay distinct: they are case labels in FromCode, where C# rejects duplicate
        /// constants, and each one is the Code of exactly one instance below.
        /// </summary>
        public const string XS_CODE = "XS";
        public const string XT_CODE = "XT";
        public const string XSFJ_CODE = "XSFJ";
        public const string XTFJ_CODE = "XTFJ";

        public const string JH_CODE = "JH";
        public const string JT_CODE = "JT";
        public const string JHFJ_CODE = "JHFJ";
        public const string JTFJ_CODE = "JTFJ";

        public const string HYJS_CODE = "HYJS";
        public const string HYJSFJ_CODE = "HYJSFJ";
        public const string HYXDJS_CODE = "HYXDJS";
        public const string HYXDJSFJ_CODE = "HYXDJSFJ";
        public const string HYCZ_CODE = "HYCZ";
        public const string HYCZFJ_CODE = "HYCZFJ";
        public const string HYTK_CODE = "HYTK";
        public const string HYQK_CODE = "HYQK";
        public const string HYQKFJ_CODE = "HYQKFJ";

        public const string GSXDJS_CODE = "GSXDJS";
        public const string GSXDJSFJ_CODE = "GSXDJSFJ";
        public const string GSJS_CODE = "GSJS";
        public const string GSJSFJ_CODE = "GSJSFJ";
        public const string GSYF_CODE = "GSYF";
        public const string GSYFFJ_CODE = "GSYFFJ";
        public const string GSTK_CODE = "GSTK";

        public const string ZC_CODE = "ZC";
        public const string SR_CODE = "SR";
        public const string ZCFJ_CODE = "ZCFJ";
        public const string SRFJ_CODE = "SRFJ";

        public const string PD_CODE = "PD";
        public const string GD_CODE = "GD";
        public const string GDFJ_CODE = "GDFJ";
        public const string DXXJ_CODE = "DXXJ";
        public const string DXXJFJ_CODE = "DXXJFJ";
        public const string DXHS_CODE = "DXHS";
        public const string DXHSFJ_CODE = "DXHSFJ";

        public const string DD_CODE = "DD";
        #endregion

        /// <summary>
        /// Backing fields of the four properties; PrintName's field has no setter, while the other
        /// three can be reassigned through Code, Name and Prefix.
        /// </summary>
        string _code;
        string _prefix;
        string _name;
        string _printName;

        /// <summary>
        /// Private, so only the static fields below create instances; code and prefix are separate
        /// arguments because most kinds use a prefix that differs from their code, such as JH with
        /// SJ.
        /// </summary>
        DocumentTypeEnum(string code, string prefix, string name,string printName)
        {
            this._code = code;
            this._prefix = prefix;
            this._name = name;
            this._printName = printName;
        }

        public string Code
        {
            get
            {
                return _code;
            }

            // Setting a code changes the shared instance for every holder, and FromCode still
            // returns it for its original code constant rather than the new value.
            set
            {
                _code = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public string Prefix
        {
            get
            {
                return _prefix;
            }

            set
            {
                _prefix = value;
            }
        }

        /// <summary>
        /// Title printed on this kind's documents.
        /// </summary>
        public string PrintName
        {
            get
            {
                return _printName;
            }
        }

        /// <summary>
        /// Each instance pairs its own _CODE constant with its own _NAME constant, so
        /// FromCode(x.Code) returns x for every kind as long as no setter has changed Code.
        /// </summary>
        public static readonly DocumentTypeEnum XS = new DocumentTypeEnum(XS_CODE,"XS", XS_NAME,"销售");
        public static readonly DocumentTypeEnum XT = new DocumentTypeEnum(XT_CODE,"XT", XT_NAME,"退货");
        public static readonly DocumentTypeEnum XSFJ = new DocumentTypeEnum(XSFJ_CODE,"FX", XSFJ_NAME, "销售作废");
        /// <summary>
        /// Prefixes repeat: FT here and in JTFJ, FK for all four settlement kinds, FF for the four
        /// settlement FJ kinds, FY for GSYFFJ and ZCFJ, so a prefix alone does not identify a kind.
        /// </summary>
        public static readonly DocumentTypeEnum XTFJ = new DocumentTypeEnum(XTFJ_CODE,"FT", XTFJ_NAME,"销售退货作废");

        public static readonly DocumentTypeEnum JH = new DocumentTypeEnum(JH_CODE,"SJ", JH_NAME,"上架");
        public static readonly DocumentTypeEnum JT = new DocumentTypeEnum(JT_CODE,"TH", JT_NAME,"退货");
        public static readonly DocumentTypeEnum JHFJ = new DocumentTypeEnum(JHFJ_CODE, "FJ", JHFJ_NAME,"上架作废");
        public static readonly DocumentTypeEnum JTFJ = new DocumentTypeEnum(JTFJ_CODE,"FT", JTFJ_NAME,"商品退货作废");

        public static readonly DocumentTypeEnum HYJS = new DocumentTypeEnum(HYJS_CODE,"FK", HYJS_NAME,"结算");
        public static readonly DocumentTypeEnum HYJSFJ = new DocumentTypeEnum(HYJSFJ_CODE,"FF", HYJSFJ_NAME, "结算作废");
        public static readonly DocumentTypeEnum HYCZ = new DocumentTypeEnum(HYCZ_CODE,"CZ", HYCZ_NAME,"充值");
        public static readonly DocumentTypeEnum HYCZFJ = new DocumentTypeEnum(HYCZFJ_CODE,"FC", HYCZFJ_NAME, "充值作废");
        public static readonly DocumentTypeEnum HYTK = new DocumentTypeEnum(HYTK_CODE,"HT", HYTK_NAME, "退款");
        /// <summary>
        /// Differs from HYJS only in code and name; prefix and print title are identical, so
        /// PrintName alone cannot tell the two apart, and the same holds for the GS pair below.
        /// </summary>
        public static readonly DocumentTypeEnum HYXDJS = new DocumentTypeEnum(HYXDJS_CODE,"FK", HYXDJS_NAME,"结算");
        public static readonly DocumentTypeEnum HYXDJSFJ = new DocumentTypeEnum(HYXDJSFJ_CODE,"FF", HYXDJSFJ_NAME, "结算作废");
        public static readonly DocumentTypeEnum HYQK = new DocumentTypeEnum(HYQK_CODE,"QK", HYQK_NAME, "历史欠款");
        public static readonly DocumentTypeEnum HYQKFJ = new DocumentTypeEnum(HYQKFJ_CODE,"FQ", HYQKFJ_NAME, "欠款作废");

        public static readonly DocumentTypeEnum GSJS = new DocumentTypeEnum(GSJS_CODE,"FK", GSJS_NAME,"结算");
        public static readonly DocumentTypeEnum GSJSFJ = new DocumentTypeEnum(GSJSFJ_CODE,"FF", GSJSFJ_NAME, "结算作废");
        public static readonly DocumentTypeEnum GSXDJS = new DocumentTypeEnum(GSXDJS_CODE, "FK", GSXDJS_NAME,"结算");
        public static readonly DocumentTypeEnum GSXDJSFJ = new DocumentTypeEnum(GSXDJSFJ_CODE,"FF", GSXDJSFJ_NAME, "结算作废");
        public static readonly DocumentTypeEnum GSYF = new DocumentTypeEnum(GSYF_CODE,"YF", GSYF_NAME,"预付");
        public static readonly DocumentTypeEnum GSYFFJ = new DocumentTypeEnum(GSYFFJ_CODE,"FY", GSYFFJ_NAME, "预付作废");
        public static readonly DocumentTypeEnum GSTK = new DocumentTypeEnum(GSTK_CODE,"GT", GSTK_NAME,"平账");

        public static readonly DocumentTypeEnum ZC = new DocumentTypeEnum(ZC_CODE,"ZC", ZC_NAME,"支出");
        public static readonly DocumentTypeEnum SR = new DocumentTypeEnum(SR_CODE,"SR", SR_NAME,"收入");
        public static readonly DocumentTypeEnum ZCFJ = new DocumentTypeEnum(ZCFJ_CODE,"FY", ZCFJ_NAME, "支出作废");
        public static readonly DocumentTypeEnum SRFJ = new DocumentTypeEnum(SRFJ_CODE,"FS", SRFJ_NAME, "收入作废");

        public static readonly DocumentTypeEnum PD = new DocumentTypeEnum(PD_CODE,"PD", PD_NAME, "盘点");

        public static readonly DocumentTypeEnum GD = new DocumentTypeEnum(GD_CODE,"GD", GD_NAME, "挂单");
        public static readonly DocumentTypeEnum GDFJ = new DocumentTypeEnum(GDFJ_CODE,"GF", GDFJ_NAME, "挂单作废");
        public static readonly DocumentTypeEnum DXHS = new DocumentTypeEnum(DXHS_CODE,"HS", DXHS_NAME, "批次");
        public static readonly DocumentTypeEnum DXHSFJ = new DocumentTypeEnum(DXHSFJ_CODE,"HF", DXHSFJ_NAME, "批次作废");

        public static readonly DocumentTypeEnum DXXJ = new DocumentTypeEnum(DXXJ_CODE,"XJ", DXXJ_NAME, "下架");
        public static readonly DocumentTypeEnum DXXJFJ = new DocumentTypeEnum(DXXJFJ_CODE,"XF", DXXJFJ_NAME, "下架作废");

        public static readonly DocumentTypeEnum DD = new DocumentTypeEnum(DD_CODE, "DD", DD_NAME,"订单");

        /// <summary>
        /// Exact, case-sensitive match on the code string: "HYXDJS" returns the HYXDJS instance,
        /// while "hyxdjs" or " HYXDJS" falls to default. Every static instance above has a case
        /// here, so the mapping covers all 36 kinds.
        /// </summary>
        public static DocumentTypeEnum FromCode(string code)
        {
            switch(code)
            {
                case XS_CODE:
                    return XS;
                case XT_CODE:
                    return XT;
                case XSFJ_CODE:
                    return XSFJ;
                case XTFJ_CODE:
                    return XTFJ;

                case JH_CODE:
                    return JH;
                case JT_CODE:
                    return JT;
                case JHFJ_CODE:
                    return JHFJ;
                case JTFJ_CODE:
                    return JTFJ;

                case HYJS_CODE:
                    return HYJS;
                case HYJSFJ_CODE:
                    return HYJSFJ;
                case HYXDJS_CODE:
                    return HYXDJS;
                case HYXDJSFJ_CODE:
                    return HYXDJSFJ;
                case HYCZ_CODE:
                    return HYCZ;
                case HYCZFJ_CODE:
                    return HYCZFJ;
                case HYTK_CODE:
                    return HYTK;
                case HYQK_CODE:
                    return HYQK;
                case HYQKFJ_CODE:
                    return HYQKFJ;

                case GSJS_CODE:
                    return GSJS;
                case GSJSFJ_CODE:
                    return GSJSFJ;
                case GSXDJS_CODE:
                    return GSXDJS;
                case GSXDJSFJ_CODE:
                    return GSXDJSFJ;
                case GSYF_CODE:
                    return GSYF;
                case GSYFFJ_CODE:
                    return GSYFFJ;
                case GSTK_CODE:
                    return GSTK;

                case ZC_CODE:
                    return ZC;
                case SR_CODE:
                    return SR;
                case ZCFJ_CODE:
                    return ZCFJ;
                case SRFJ_CODE:
                    return SRFJ;

                case PD_CODE:
                    return PD;

                case GD_CODE:
                    return GD;
                case GDFJ_CODE:
                    return GDFJ;
                case DXHS_CODE:
                    return DXHS;
                case DXHSFJ_CODE:
                    return DXHSFJ;

                case DXXJ_CODE:
                    return DXXJ;
                case DXXJFJ_CODE:
                    return DXXJFJ;

                case DD_CODE:
                    return DD;

                // Unknown, empty or null codes all end here, since a null switch value matches no
                // constant label; callers must handle the null result.
                default:
                    return null;
            }
        }
    }
}
