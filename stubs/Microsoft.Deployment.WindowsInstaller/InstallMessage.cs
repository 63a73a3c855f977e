// Stand-in for the Windows Installer managed API (DTF, Microsoft.Deployment.WindowsInstaller): the
// kinds of message a custom action sends to the installer, and the user's answer.
namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// The kind of a message sent with Session.Message; the values are the installer's own.
    /// </summary>
    public enum InstallMessage
    {
        FatalExit = 0x00000000,
        Error = 0x01000000,
        Warning = 0x02000000,
        User = 0x03000000,
        Info = 0x04000000,
        FilesInUse = 0x05000000,
        ResolveSource = 0x06000000,
        OutOfDiskSpace = 0x07000000,
        ActionStart = 0x08000000,
        ActionData = 0x09000000,
        Progress = 0x0A000000,
        CommonData = 0x0B000000
    }

    /// <summary>
    /// The answer to a message. With no user interface the installer answers None.
    /// </summary>
    public enum MessageResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }
}
