namespace PrineNex.Common.Windows.Outlook.Exchange
{
    /// <summary>
    /// Plain record for a directory folder; no member is validated.
    /// </summary>
    public class AdFolder
    {
        public string FolderId { get; set; }
        public string DisplayName { get; set; }

        public string AdPath { get; set; }
    }
}
