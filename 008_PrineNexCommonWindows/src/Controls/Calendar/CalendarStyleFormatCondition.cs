/*
 * A DevExpress grid style format condition carrying a calendar marker in its Tag. Both
 * constructors set Tag to the CALENDARCONDITION value, so any instance can be recognized by Tag.
 * The second constructor builds one from an existing condition, and BackColor lets a property grid
 * edit the appearance color directly.
 */
namespace PrineNex.Common.Windows.Controls.Calendar
{
    using DevExpress.Utils.Design;
    using DevExpress.XtraGrid;
    using System;
    using System.ComponentModel;
    using System.Drawing;

    [Serializable, TypeConverter(typeof(UniversalTypeConverterEx))]
    public class CalendarStyleFormatCondition : StyleFormatCondition
    {
        public CalendarStyleFormatCondition()
        {
            this.Tag = IQCalendarConditionalFormattingControl.ConditionType.CALENDARCONDITION;
        }

        /// <summary>
        /// Copies only the back color and its use flag, the column, the condition, the enabled
        /// state and Value1; every other setting keeps its default.
        /// </summary>
        public CalendarStyleFormatCondition(StyleFormatCondition condition)
        {
            this.Tag = IQCalendarConditionalFormattingControl.ConditionType.CALENDARCONDITION;
            this.Appearance.BackColor = ((condition.Appearance).BackColor);
            this.Appearance.Options.UseBackColor = (condition.Appearance).Options.UseBackColor;
            this.Column = condition.Column;
            this.Condition = condition.Condition;
            this.Enabled = condition.Enabled;
            this.Value1 = condition.Value1;
        }

        /// <summary>
        /// Reads and writes Appearance.BackColor directly; a set does not touch
        /// Options.UseBackColor.
        /// </summary>
        [IQCustomPropertyGrid]
        public Color BackColor
        {
            get
            {
                return this.Appearance.BackColor;
            }
            set
            {
                this.Appearance.BackColor = value;
            }
        }
    }

    /// <summary>
    /// Marker attribute with no members; it is applied to BackColor above.
    /// </summary>
    public class IQCustomPropertyGridAttribute : Attribute
    {
    }
}
