/*
 * Exposes exactly two DeviceEnum instances, each wrapping a short code string that getCode
 * returns; the private constructor prevents any other instances.
 */
namespace NordeTec.common.byenum
{
    public class DeviceEnum
    {
        private const string CAndroid = "A";
        private const string CWM = "WM";

        public static readonly DeviceEnum ANDROID = new DeviceEnum(CAndroid);
        public static readonly DeviceEnum WM = new DeviceEnum(CWM);

        private string _code;

        private DeviceEnum(string code)
        {
            this._code = code;
        }

        public string getCode()
        {
            return this._code;
        }
    }
}
