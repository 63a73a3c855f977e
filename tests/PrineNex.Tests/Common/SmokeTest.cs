using Xunit;

namespace PrineNex.Tests.Common
{
    public class SmokeTest
    {
        [Fact]
        public void Runs() => Assert.True(true);
    }
}
