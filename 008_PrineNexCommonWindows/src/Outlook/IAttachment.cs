namespace PrineNex.Common.Windows.Outlook
{
    /// <summary>
    /// Represents the item from the Attachments collection.
    /// </summary>
    public interface IAttachment
    {
        /// <summary>
        /// Gets the raw content of the attachment.
        /// </summary>
        byte[] Content { get; }

        /// <summary>
        /// Gets the file name of the attachment.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Gets the file path of the attachment.
        /// </summary>
        string FilePath { get; }
    }
}
