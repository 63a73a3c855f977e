/*
 * Declares an internal contract that exposes an owning FilterEditor, a condition, and styling and
 * row-height values, plus notification methods for conditions being added, removed or changed.
 */
using Janus.Data;
using Janus.Windows.Common;
namespace Janus.Windows.FilterEditor
{
	/// <summary>
	/// Defines several base properties and methods for conditions.
	/// </summary>
	internal interface JNSF
    {
        FilterEditor FilterEditor { get;}
        BuiltInTextList BuiltInTextList { get;}
        Janus.Data.IJanusCondition FilterCondition {get;}
        int RowHeight { get; }
        Janus.Windows.Common.VisualStyleManager VisualStyleManager { get; }
        /// <summary>
        /// The removed child is passed as a JNSI, whereas an added child is passed as the
        /// IJanusCondition itself.
        /// </summary>
        void OnChildConditionRemoved(JNSI fContainer);
        void OnChildConditionAdded(Janus.Data.IJanusCondition condition);  
        void InvalidateConditions();
        void OnConditionChanged();
    }
}
