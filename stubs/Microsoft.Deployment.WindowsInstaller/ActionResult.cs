// Stand-in for the Windows Installer managed API (DTF, Microsoft.Deployment.WindowsInstaller): the
// result a custom action gives back to the installer.
namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Failure stops the installation (and rolls it back); the others let it go on.
    /// </summary>
    public enum ActionResult
    {
        Success,
        UserExit,
        Failure,
        Suspend,
        NotExecuted,
        SkipRemainingActions
    }
}
