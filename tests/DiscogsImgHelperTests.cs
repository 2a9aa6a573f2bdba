/*
 * Checks that DiscogsImgHelper returns the Size and SourceURL set through an object initializer
 * unchanged.
 */
using DiscogsPlugin;
using Xunit;

namespace Tests
{
    public class DiscogsImgHelperTests
    {
        [Fact]
        public void HoldsSizeAndSourceURL()
        {
            DiscogsImgHelper image = new DiscogsImgHelper { Size = 150, SourceURL = "http://localhost/image.jpg" };
            Assert.Equal(150, image.Size);
            Assert.Equal("http://localhost/image.jpg", image.SourceURL);
        }
    }
}
