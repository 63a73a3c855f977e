// Stand-in for the DevExpress rich-edit localization (namespace DevExpress.Web.ASPxRichEdit.Localization),
// which no served package provides: only the strings the rich-edit dialog forms ask for, in English.
using System.Collections.Generic;

namespace DevExpress.Web.ASPxRichEdit.Localization
{
    /// <summary>
    /// Identifies a user-interface string of the rich editor.
    /// </summary>
    public enum ASPxRichEditStringId
    {
        OkButton,
        CancelButton,
        Font,
        Numbering_NumberFormat,
        Numbering_NumberStyle,
        Numbering_StartAt,
        Numbering_NumberPosition,
        Numbering_AlignedAt,
        Numbering_IndentAt,
        Numbering_FollowNumberWith,
        Numbering_Level,
        Numbering_TabCharacter,
        Numbering_Space,
        Numbering_Nothing,
        Numbering_Left,
        Numbering_Center,
        Numbering_Right
    }

    /// <summary>
    /// Gives the user-interface strings of the rich editor.
    /// </summary>
    public static class ASPxRichEditLocalizer
    {
        static readonly Dictionary<ASPxRichEditStringId, string> english = new Dictionary<ASPxRichEditStringId, string>
        {
            { ASPxRichEditStringId.OkButton, "OK" },
            { ASPxRichEditStringId.CancelButton, "Cancel" },
            { ASPxRichEditStringId.Font, "Font..." },
            { ASPxRichEditStringId.Numbering_NumberFormat, "Number format" },
            { ASPxRichEditStringId.Numbering_NumberStyle, "Number style" },
            { ASPxRichEditStringId.Numbering_StartAt, "Start at" },
            { ASPxRichEditStringId.Numbering_NumberPosition, "Number position" },
            { ASPxRichEditStringId.Numbering_AlignedAt, "Aligned at" },
            { ASPxRichEditStringId.Numbering_IndentAt, "Indent at" },
            { ASPxRichEditStringId.Numbering_FollowNumberWith, "Follow number with" },
            { ASPxRichEditStringId.Numbering_Level, "Level" },
            { ASPxRichEditStringId.Numbering_TabCharacter, "Tab character" },
            { ASPxRichEditStringId.Numbering_Space, "Space" },
            { ASPxRichEditStringId.Numbering_Nothing, "Nothing" },
            { ASPxRichEditStringId.Numbering_Left, "Left" },
            { ASPxRichEditStringId.Numbering_Center, "Center" },
            { ASPxRichEditStringId.Numbering_Right, "Right" }
        };

        /// <summary>
        /// The string <paramref name="id"/> stands for.
        /// </summary>
        public static string GetString(ASPxRichEditStringId id)
        {
            return english[id];
        }
    }
}
