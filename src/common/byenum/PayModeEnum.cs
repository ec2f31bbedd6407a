/*
 * Models pay modes as shared instances of a short code and a display name, reached by static field
 * or through FromCode. IsXJL tests a code against a fixed group of four modes without touching
 * instances, and NameOf runs a document's codes through FromCode to reduce them to one display
 * name. PAY_MODE_ZH has a name but no code or instance; it only comes back as a string from
 * NameOf.
 */
using System.Collections.Generic;
using System.Linq;

namespace NordeTec.common.byenum
{
    public class PayModeEnum
    {
        public const string PAY_MODE_XJ = "现金";
        public const string PAY_MODE_SZ = "赊账";
        public const string PAY_MODE_WZF = "微支付";
        public const string PAY_MODE_ZFB = "支付宝";
        public const string PAY_MODE_YLK = "银联卡";
        public const string PAY_MODE_YE = "充值卡";
        public const string PAY_MODE_ZH = "组合支付";
        public const string PAY_MODE_YH = "优惠";

        public const string PAY_MODE_XJ_CODE = "XJ";
        public const string PAY_MODE_SZ_CODE = "SZ";
        public const string PAY_MODE_WZF_CODE = "WZF";
        public const string PAY_MODE_ZFB_CODE = "ZFB";
        public const string PAY_MODE_YLK_CODE = "YLK";
        public const string PAY_MODE_YE_CODE = "YE";
        public const string PAY_MODE_YH_CODE = "YH";

        string _code;
        string _name;

        PayModeEnum(string code, string name)
        {
            this._code = code;
            this._name = name;
        }

        public string Code
        {
            get
            {
                return _code;
            }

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

        /// <summary>
        /// True only for the XJ, WZF, YLK and ZFB codes, matched exactly and case-sensitively; SZ,
        /// YE, YH, null and unknown codes give false.
        /// </summary>
        public static bool IsXJL(string payModeCode)
        {
            if(payModeCode == PAY_MODE_XJ_CODE || payModeCode == PAY_MODE_WZF_CODE || payModeCode == PAY_MODE_YLK_CODE || payModeCode == PAY_MODE_ZFB_CODE)
            {
                return true;
            }

            return false;
        }

            /// <summary>
            /// Instances use the same code and name constant pairs that FromCode switches on; the
            /// Code and Name setters would change these shared objects for every user.
            /// </summary>
            public static readonly PayModeEnum XJ = new PayModeEnum(PAY_MODE_XJ_CODE, PAY_MODE_XJ);
        public static readonly PayModeEnum WZF = new PayModeEnum(PAY_MODE_WZF_CODE, PAY_MODE_WZF);
        public static readonly PayModeEnum ZFB = new PayModeEnum(PAY_MODE_ZFB_CODE, PAY_MODE_ZFB);
        public static readonly PayModeEnum YLK = new PayModeEnum(PAY_MODE_YLK_CODE, PAY_MODE_YLK);
        public static readonly PayModeEnum SZ = new PayModeEnum(PAY_MODE_SZ_CODE, PAY_MODE_SZ);
        public static readonly PayModeEnum YE = new PayModeEnum(PAY_MODE_YE_CODE, PAY_MODE_YE);
        public static readonly PayModeEnum YH = new PayModeEnum(PAY_MODE_YH_CODE, PAY_MODE_YH);



       

        /// <summary>
        /// Returns the shared instance, so results can be compared with == and deduplicated by
        /// reference; null or unrecognised codes, including lowercase ones, give null.
        /// </summary>
        public static PayModeEnum FromCode(string code)
        {
            switch (code)
            {
                case PAY_MODE_XJ_CODE:
                    return XJ;
                case PAY_MODE_WZF_CODE:
                    return WZF;
                case PAY_MODE_ZFB_CODE:
                    return ZFB;
                case PAY_MODE_YLK_CODE:
                    return YLK;
                case PAY_MODE_SZ_CODE:
                    return SZ;
                case PAY_MODE_YE_CODE:
                    return YE;
                case PAY_MODE_YH_CODE:
                    return YH;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Display name of a document's pay modes: the one mode's name, PAY_MODE_ZH when several
        /// modes besides YH were used, YH's name when it is the only one. Unknown codes are skipped;
        /// null when none is known.
        /// </summary>
        public static string NameOf(IEnumerable<string> codes)
        {
            if (codes == null) return null;
            // Distinct works by reference because the class does not override Equals and FromCode
            // returns shared instances, so ["XJ","XJ"] collapses to one XJ.
            List<PayModeEnum> payModes = codes.Select(FromCode).Where(p => p != null).Distinct().ToList();
            List<PayModeEnum> withoutYh = payModes.Where(p => p != YH).ToList();
            // Example: ["XJ","WZF","YH"] leaves two modes besides YH, giving PAY_MODE_ZH;
            // ["YH","XJ"] gives XJ's name.
            if (withoutYh.Count > 1) return PAY_MODE_ZH;
            if (withoutYh.Count == 1) return withoutYh[0].Name;
            // Reached only when no mode besides YH is known, so a non-empty list here holds just
            // YH: ["YH"] gives YH's name, ["AB"] gives null.
            return payModes.Count > 0 ? payModes[0].Name : null;
        }
    }
}
