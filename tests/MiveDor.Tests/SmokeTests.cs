using Xunit;

namespace MiveDor.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Builds()
        {
            Assert.NotNull(typeof(MiveDor.GARRALIA270MiveDor));
        }
    }
}
