/*
 * Keypad keys; D0 follows D9, so its underlying value is 9, not 0.
 */
namespace NordeTec.customize
{
    public enum ByKeyBoard
    {
        D1, D2, D3, D4, D5,
        D6, D7, D8, D9, D0,
        Backspace,Ok,C,
        Point
    }
}
