/*
 * Kinds of message a confirm window shows; Choice asks the user to pick.
 */
namespace NordeTec.confirm.window
{
    public enum MessageType
    {
        Success,
        Warning,
        Info,
        Error,
        Choice
    }
}
