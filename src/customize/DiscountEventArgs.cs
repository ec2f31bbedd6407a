/*
 * Handler signature for discount events; DiscountEventArgs currently carries no extra data.
 */
namespace NordeTec.customize
{
    public delegate void DiscountEventHandler(object sender, DiscountEventArgs e);

    public class DiscountEventArgs : System.EventArgs
    {
    }
}
