/*
 * Supplies the cell text for a table column bound to one custom expand field of a Gantt activity.
 * The column's MappingName holds the Guid key of a custom expand default, and GetTextValue finds
 * the activity's matching custom expand and turns its value into display text. Any missing piece
 * yields an empty string: no activity, no expands, a MappingName that is not a Guid, no match, or
 * a null value.
 */
using System;
using System.Linq;

using PrineNex.Common.Resources;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Common.Windows.Forms;

namespace GarraTo.Common.Gantt.Gantt.Windows.Forms
{
    #region ExpandFieldColumn

    public class ExpandFieldTableColumn : TableColumn
    {
        protected internal override string GetTextValue(int rowIndex)
        {
            IGanttActivity activity = Table.GetValueAt(rowIndex) as IGanttActivity;

            if (activity != null && activity.CustomExpands != null)
            {
                Guid customExpandDefaultId = Guid.Empty;

                if (Guid.TryParse(MappingName, out customExpandDefaultId))
                {
                    // Takes the first expand whose default's primary key equals the Guid; any
                    // later match is ignored.
                    ICustomExpand expand = activity.CustomExpands.OfType<ICustomExpand>().Where(
                       c =>
                       {
                           return c.CustomExpandDefault.PrimaryKeyValue == customExpandDefaultId;
                       }
                       ).FirstOrDefault();

                    object value = expand != null ? expand.GetValue() : null;

                    value = value is DateTime ? ((DateTime)value).ToShortDateTimeString() : value;
                    // A bool picks a localized caption by key: true looks up
                    // e.Row.GroupCaption_True and false looks up e.Row.GroupCaption_False.
                    value = value is bool ? IQResourceManager.StringResources.GetString("e.Row.GroupCaption_" + value) : value;

                    return (value != null) ? value.ToString() : string.Empty;
                }
            }
            return string.Empty;
        }
    }

    #endregion ExpandFieldColumn
}
