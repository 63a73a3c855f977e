/*
 * Fills in the multi-level numbering dialog's server-built controls before they render: it sets
 * captions, fills the level list and the three combo boxes, and formats the two spin edits.
 * Everything shown runs from PrepareChildControls, and the client-side handlers wired in the
 * designer part read the integer item values set here.
 */
namespace DevExpress.Web.ASPxRichEdit.Forms {
    using DevExpress.Office.NumberConverters;
    using DevExpress.Web;
    using DevExpress.Web.ASPxRichEdit.Internal;
    using DevExpress.Web.ASPxRichEdit.Localization;
    using System;
    using System.Collections.Generic;

    [System.CLSCompliant(false)]
    public partial class MultiLevelNumberingListDialog : RichEditDialogUserControl {
        protected override void PrepareChildControls() {
            // The child controls must exist first, because every step below writes to those
            // fields.
            EnsureChildControls();
            Localize();
            InitLevelItems();
            InitFollowNumberItems();
            InitNumberFormatItems();
            InitNumberStyleItems();
            // The base call comes last, so it sees the dialog's controls already captioned and
            // filled.
            base.PrepareChildControls();
        }

        void Localize() {
            // The aligned-at and indent-at spin edits both show their values with the base class's
            // UnitFormatString.
            spnAlignedAt.DisplayFormatString = UnitFormatString;
            spnIndentAt.DisplayFormatString = UnitFormatString;
            this.SelectButton.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.OkButton);
            this.CancelButton.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.CancelButton);
            this.btnFont.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Font);
            // Most captions get a trailing colon; the follow-number-with and level captions do
            // not.
            this.lblNumberFormat.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_NumberFormat) + ":";
            this.lblNumberStyle.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_NumberStyle) + ":";
            this.lblStartAt.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_StartAt) + ":";
            this.lblNumberPosition.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_NumberPosition) + ":";
            this.lblAlignedAt.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_AlignedAt) + ":";
            this.lblTextIndentAt.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_IndentAt) + ":";
            this.lblFollowNumberWith.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_FollowNumberWith);
            this.lblLevel.Text = ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_Level);
        }

        void InitLevelItems() {
            // This adds nine entries with text "1" to "9" and values 0 to 8. The list's client
            // handler passes the zero-based value to SetEditedLevel.
            for (int i = 0; i < 9; i++)
                lbLevel.Items.Add((i + 1).ToString(), i);
        }

        void InitFollowNumberItems() {
            // The value order is 0 for tab character, 1 for space and 2 for nothing. The combo's
            // ValueType is int.
            cbxFollowNumberWith.Items.Add(ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_TabCharacter), 0);
            cbxFollowNumberWith.Items.Add(ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_Space), 1);
            cbxFollowNumberWith.Items.Add(ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_Nothing), 2);
        }
        void InitNumberFormatItems() {
            // Despite this method's name, it fills cbxNumberPosition: 0 for left, 1 for center and
            // 2 for right.
            cbxNumberPosition.Items.Add(ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_Left), 0);
            cbxNumberPosition.Items.Add(ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_Center), 1);
            cbxNumberPosition.Items.Add(ASPxRichEditLocalizer.GetString(ASPxRichEditStringId.Numbering_Right), 2);
        }

        void InitNumberStyleItems() {
            // Clearing the list first keeps it from gaining duplicates if this runs again.
            this.cbxNumberStyle.Items.Clear();

            List<NumberingFormat> supportFormat = OrdinalBasedNumberConverter.GetSupportNumberingFormat();
            int count = supportFormat.Count;
            for (int i = 0; i < count; i++) {
                OrdinalBasedNumberConverter converter = OrdinalBasedNumberConverter.CreateConverter(supportFormat[i], LanguageId.English);
                // Each item shows the first three numbers in that format. For example, a converter
                // returning "a", "b" and "c" gives "a,b,c...".
                string previewValues = String.Format("{0},{1},{2}...", converter.ConvertNumber(1), converter.ConvertNumber(2), converter.ConvertNumber(3));
                // The item value is the format's integer cast, which fits the combo's int
                // ValueType.
                this.cbxNumberStyle.Items.Add(previewValues, (int)supportFormat[i]);
            }
        }
    }
}
