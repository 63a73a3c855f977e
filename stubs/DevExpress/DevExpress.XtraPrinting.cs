// Stand-in for the DevExpress.XtraPrinting library (namespace DevExpress.XtraPrinting and its
// sub-namespaces), which no served package provides. Only the members this product calls: export
// targets and the print preview localizer.
namespace DevExpress.XtraPrinting
{
    public enum ExportTarget { Xls, Xlsx, Html, Mht, Pdf, Text, Csv, Rtf, Image, Docx }
}

namespace DevExpress.XtraPrinting.Localization
{
    public enum PreviewStringId { None, Button_Ok, Button_Cancel, Button_Help, Msg_EmptyDocument, Msg_CreatingDocument, Msg_ExportingDocument, PreviewForm_Caption, MenuItem_File, MenuItem_Print, MenuItem_PageSetup, MenuItem_Export, MenuItem_Exit, MenuItem_Zoom, SaveDlg_Title, OpenDlg_Title }

    /// <summary>The texts of the print preview; the active localizer is shared.</summary>
    public class PreviewLocalizer : DevExpress.Utils.Localization.XtraLocalizer<PreviewStringId>
    {
        private static PreviewLocalizer _active = new PreviewLocalizer();
        public static string GetString(PreviewStringId id) { return Active.GetLocalizedString(id); }
        public static PreviewLocalizer Active { get { return _active; } set { _active = value ?? new PreviewLocalizer(); } }
    }
}
