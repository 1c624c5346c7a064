using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using TalleRex.Base.Configuration;
using TalleRex.Base.Upgrade;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Settings is static: the tests that set the update feed run one after the other.
    [Collection("Update feed setting")]
    public class UpgradeHelperTests
    {
        private static string Entry(string version) =>
            "<entry><m:properties><d:Id>tallerex20</d:Id><d:Version>" + version + "</d:Version></m:properties></entry>";

        [Fact]
        public void The_latest_version_is_the_highest_release_the_update_feed_lists()
        {
            string atom = "<feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" " +
                          "xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">" +
                          Entry("2.4.10") + Entry("2.10.1") + Entry("2.9.7") + Entry("3.0.0-beta1") + "</feed>";
            using var feed = new HttpStandIn(_ => (200, "application/atom+xml", atom));
            Settings.Initialize(new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { ["TalleRex:EnterpriseServer:UpdateFeedUrl"] = feed.BaseUrl + "/api/v2" })
                .Build());

            string latest = UpgradeHelper.GetLatestCynedexVersionNumber(null);

            Assert.Equal("2.10.1", latest);
            var request = Assert.Single(feed.Requests);
            Assert.Equal("/api/v2/FindPackagesById()", request.Path);
            Assert.Contains("id='tallerex20'", global::System.Uri.UnescapeDataString(request.Query));
        }
    }
}
