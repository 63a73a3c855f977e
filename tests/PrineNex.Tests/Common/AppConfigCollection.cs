using Xunit;

namespace PrineNex.Tests.Common
{
    /// <summary>
    /// Tests that set AppConfig's static database type or paths run one after another.
    /// </summary>
    [CollectionDefinition("AppConfig")]
    public class AppConfigCollection
    {
    }
}
