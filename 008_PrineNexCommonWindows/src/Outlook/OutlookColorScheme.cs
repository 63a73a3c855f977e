/*
 * Color schemes for Outlook-styled controls, from Blue to DarkGray.
 */
namespace PrineNex.Common.Windows.Outlook
{
    public enum OutlookColorScheme
    {
        Blue, Silver, Black, LigthGray, White, DarkGray
    }
}
