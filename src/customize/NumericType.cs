/*
 * Input modes for a numeric field; None is 0 and so the default.
 */
namespace NordeTec.customize
{
    public enum NumericType
    {
        None,
        Numeric,
        NatureNumber
    }
}
