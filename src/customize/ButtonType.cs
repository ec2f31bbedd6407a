/*
 * Button display styles: Normal, Icon, IconText and FontIconText.
 */
namespace NordeTec.customize
{
    public enum ButtonType
    {
        Normal, Icon, IconText,FontIconText
    }
}
