namespace PrineNex.Common.Utils
{
    /// <summary>
    /// The formats <see cref="BinaryUtils"/> serializes to.
    /// </summary>
    public enum Serializer
    {
        Binary,
        XML,
        Json,
        ProtoBuf,
        BinaryBusinessObject
    }

    /// <summary>
    /// The start modes of a Windows service, as WMI's ChangeStartMode takes them.
    /// </summary>
    public enum ServiceStartModes
    {
        Boot,
        System,
        Automatic,
        Manual,
        Disabled
    }

    /// <summary>
    /// The result of copying a file to a document store.
    /// </summary>
    public enum CopyToStoreResult
    {
        Ok,
        FileNotExists,
        FolderInvalid,
        SubfolderNotCreated,
        SiteOrDoclibInvalid,
        UploadFailed,
        UploadBlobFileFailed
    }
}
