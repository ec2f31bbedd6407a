/*
 * Holds a payment entry's money, type and id fields, plus a raw pay-mode code that ZFFS turns into
 * a display name.
 */
namespace NordeTec.hs.model
{
    public class HsSz
    {
        public string SzNameWithMoney { get; set; }
        public string SzTypeId { get; set; }
        public string SzTypeName { get; set; }
        public string SzId { get; set; }
        public decimal Money { get; set; }
        public string PayModes { get; set; }
        [common.annotation.IgnoreCopy]
        public string ZFFS {
            get {
                common.byenum.PayModeEnum payMode = common.byenum.PayModeEnum.FromCode(PayModes);
                // A null lookup result gives null.
                return payMode == null ? null : payMode.Name;
            }
        }
    }
}
