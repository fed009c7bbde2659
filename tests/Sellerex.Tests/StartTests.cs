/*
 * Smoke tests of the running application: the keep-alive endpoint's JSON string, Home/Index
 * showing an opened MFR's number with its title, revision and user, and a missing folder giving a
 * page that calls AuthFailed().
 */
using System.Threading.Tasks;
using Xunit;

namespace Sellerex.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task KeepSessionAnswers()
        {
            Assert.Equal("\"Session Active Success\"", await new Site().Get("KeepSession/Index"));
        }

        [Fact]
        public async Task HomeIndexShowsTheOpenedMfr()
        {
            var site = new Site();
            string mfrNo = Site.NewMfrFolder();
            string page = await site.Open(mfrNo);
            Assert.Contains(mfrNo + " : Paracetamol Tablets IP 500 mg", page);
            Assert.Contains("<span id=\"revision\">02</span>", page);
            Assert.Contains("<span id=\"user\">tester</span>", page);
        }

        [Fact]
        public async Task HomeIndexOnAMissingFolderShowsAuthFailed()
        {
            // No folder named NoSuchMfr is created, so Home/Index finds nothing to open.
            string page = await new Site().Open("NoSuchMfr");
            Assert.Contains("AuthFailed()", page);
        }
    }
}
