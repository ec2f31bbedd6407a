/*
 * Handler signature for Ml events; MlEventArgs currently carries no extra data.
 */
namespace NordeTec.customize
{
    public delegate void MlEventHandler(object sender, MlEventArgs e);

    public class MlEventArgs : System.EventArgs
    {
    }
}
