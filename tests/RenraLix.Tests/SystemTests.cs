/*
 * Checks that the system info endpoint, called without a token, reports version 1.0.0.
 */
using Xunit;

namespace RenraLix.Tests
{
    public class SystemTests : ApiTestBase
    {
        [Fact]
        public void System_info_gives_the_configured_service_version()
        {
            Assert.Equal("1.0.0", (string)Json(Get("api/System/GetSystemInfo"))["Versiyon"]);
        }
    }
}
