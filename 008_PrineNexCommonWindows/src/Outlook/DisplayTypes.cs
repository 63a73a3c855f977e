/*
 * Outlook address entry kinds, with GarraTo added after the standard ones.
 */
namespace PrineNex.Common.Windows.Outlook
{
    public enum DisplayTypes
    {
        olUser, olDistList, olForum, olAgent, olOrganization, olPrivateDistList, olRemoteUser, GarraTo
    }
}
