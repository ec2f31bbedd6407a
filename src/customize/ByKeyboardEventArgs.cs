/*
 * Handler signature for keypad input; DigitEventArgs currently carries no data.
 */
namespace NordeTec.customize
{
    public delegate void ByKeyboardEventHandler(object sender, DigitEventArgs e);

    public class DigitEventArgs : System.EventArgs
    {
    }
}
