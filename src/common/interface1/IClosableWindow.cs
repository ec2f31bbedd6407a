/*
 * Contract for a window that its owner can close with one call.
 */
namespace NordeTec.common.interface1
{
    public interface IClosableWindow
    {
        void DoClose();
    }
}
