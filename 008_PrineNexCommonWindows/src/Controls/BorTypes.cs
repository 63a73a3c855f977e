/*
 * BorTypes holds nine lowercase names, project through workpackage, numbered from zero.
 */
namespace PrineNex.Common.Windows.Controls
{
    public enum BorTypes
    {
        project, user, document, note, planningerservationnote, action, customExpand, budget, workpackage
    }
}
