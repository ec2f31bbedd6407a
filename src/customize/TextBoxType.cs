/*
 * Text box display styles: ButtonType's members except for IconText.
 */
namespace NordeTec.customize
{
    public enum TextBoxType
    {
        Normal , Icon, FontIconText
    }
}
