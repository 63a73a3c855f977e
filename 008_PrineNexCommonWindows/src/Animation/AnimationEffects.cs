/*
 * The effects Animate can apply; the Form overload only acts on FadeIn.
 */
namespace PrineNex.Common.Windows.Animation
{
    public enum AnimationEffects
    {
        FadeIn, TypeIn
    }
}
