/*
 * A contact that is also a group, holding its members in an ObserverList.
 */
namespace PrineNex.Common.Windows.Outlook
{
    using PrineNex.Common.Collections.Generics;

    public interface IOutlookContactGroup : IOutlookContact
    {
        ObserverList<IOutlookContact> Member { get; }
    }
}
