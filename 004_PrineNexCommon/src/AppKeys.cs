namespace PrineNex.Common
{
    /// <summary>
    /// The applications sharing this library. The name, with "_" read as a space, is the
    /// application name.
    /// </summary>
    public enum AppKeys
    {
        GarraTo_PM,
        GarraTo_WA,
        Portal,
        Webserver
    }

    public enum CPUArchitectures
    {
        x86,
        x64
    }

    public enum OperatingSystems
    {
        Unknown,
        Windows95,
        Windows98,
        Windows98_SE,
        WindowsME,
        WindowsNT_351,
        WindowsNT_40,
        Windows2000,
        WindowsXP,
        Windows2003,
        WindowsVista,
        Windows7,
        Windows8,
        Windows81,
        Windows10
    }

    /// <summary>
    /// The answer of the version service.
    /// </summary>
    public enum ApplicationVersionResults
    {
        Unknown,
        IsLatestVersion,
        NewVersionAvailable
    }
}
