/*
 * Names one color component; saturation has separate HSL and HSB entries.
 */
namespace PrineNex.Common.Internal.Drawing
{
    internal enum ColorComponentType
    {
        Alpha,
        Red,
        Green,
        Blue,
        Hue,
        HSLSaturation,
        HSBSaturation,
        Brightness,
        Luminance
    }
}
