/*
 * Internal choice among the RGB, HSB and HSL color models.
 */
using PrineNex.Common.Internal.Expressions;
using System.Resources;

namespace PrineNex.Common.Internal.Drawing
{
    internal enum ColorSpaceType
    {
        RGB,
        HSB,
        HSL
    }
}
