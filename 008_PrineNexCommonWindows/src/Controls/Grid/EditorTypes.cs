/*
 * Kinds of in-cell grid editors, from plain text to a check box.
 */
namespace PrineNex.Common.Windows.Controls.Grid
{
    public enum EditorTypes
    {
        Text, Button, Hyperlink, ColorPicker, ImageCheck, CheckBox
    }
}
