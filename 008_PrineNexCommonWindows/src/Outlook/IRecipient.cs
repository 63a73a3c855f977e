/*
 * A mail recipient, exposing an address and an email string.
 */
namespace PrineNex.Common.Windows.Outlook
{
    public interface IRecipient
    {
        string Address { get; }
        string Email { get; }
    }
}
