/*
 * A control exposing its current IQView and a lock and unlock pair.
 */
namespace PrineNex.Common.Windows.Controls
{
    using PrineNex.Common.Windows.Views;

    public interface IIQControl
    {
        IQView CurrentView { get; }
        void Lock();
        void Unlock();
    }
}
