/*
 * Parameterless callback asking the holder to reload its Sz orders.
 */
namespace NordeTec.sz.window
{
    public delegate void SzOrdersReload();
}
