/*
 * Control animations, with Blink as the only member, valued zero.
 */
namespace PrineNex.Common.Windows.Controls
{
    public enum Animations
    {
        Blink
    }
}
