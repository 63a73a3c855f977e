/*
 * Internal contract for controls that apply an Outlook style to themselves.
 */
namespace PrineNex.Common.Windows.Controls
{
    interface IIQOutlookControl
    {
        void SetControlStyle();
    }
}
