using Xunit;

namespace IxdaLio.DrariRix.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void LibraryAssemblyLoads()
        {
            Assert.Equal("IxdaLio.DrariRix", typeof(IxdaLio.DrariRix.Rating).Assembly.GetName().Name);
        }
    }
}
