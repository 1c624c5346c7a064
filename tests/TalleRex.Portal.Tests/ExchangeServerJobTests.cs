using System;
using System.IO;
using System.Web;
using TalleRex.Portal.ExchangeServer;
using TalleRex.WebPortal;
using Xunit;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The Exchange organization's cloud-folder totals through the module's own class, with the enterprise server's
    /// address pointed at the stand-in on 127.0.0.1.
    /// </summary>
    [Collection("HttpContext")]
    public class ExchangeServerJobTests : IDisposable
    {
        private readonly EnterpriseServerStandIn _server = new EnterpriseServerStandIn();

        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");
        private readonly string _settings = Path.GetTempFileName();

        public ExchangeServerJobTests()
        {
            File.WriteAllText(_settings, File.ReadAllText(Path.Combine(Data, "SiteSettings.config"))
                .Replace("</SiteSettings>", "  <add key=\"EnterpriseServerUrl\" value=\"" + _server.Url + "\" />\n</SiteSettings>"));
            Load(_settings);
        }

        private static void Load(string siteSettings)
        {
            PortalConfiguration.Load(siteSettings, Path.Combine(Data, "ModulesDefinitions.config"), Path.Combine(Data, "Pages.config"));
        }

        public void Dispose()
        {
            _server.Dispose();
            Load(Path.Combine(Data, "SiteSettings.config"));
            File.Delete(_settings);
            HttpContext.Current = null;
        }

        private class CloudFoldersTotals : EnterpriseStorageCloudFoldersTotalInfo
        {
            public CloudFoldersTotals()
            {
                foldersQuota = new QuotaViewer();
                spaceQuota = new QuotaViewer();
                personalFoldersQuota = new QuotaViewer();
                personalFoldersSpaceQuota = new QuotaViewer();
                spaceAvailableQuota = new QuotaViewer();
            }

            public QuotaViewer Folders => foldersQuota;
            public QuotaViewer SpaceAvailable => spaceAvailableQuota;
        }

        [Fact]
        public void CloudFolderTotalsSplitThisOrganizationFromTheOthersAndAnUnlimitedPartMakesTheSpaceUnlimited()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx?pid=SpaceExchangeServer&ItemID=5", "pid=SpaceExchangeServer&ItemID=5"), new HttpResponse(new StringWriter()));
            _server.Answers["/esCynedexCloudFolders/GetStatisticsByOrganization"] =
                "{\"AllocatedEnterpriseStorageFolders\":20,\"CreatedEnterpriseStorageFolders\":12,\"CreatedEnterpriseStorageFoldersCurrentOrganization\":5," +
                "\"AllocatedEnterpriseStorageSpace\":1000,\"UsedEnterpriseStorageSpace\":600,\"UsedEnterpriseStorageSpaceCurrentOrganization\":250," +
                "\"AllocatedEnterpriseStoragePersonalFoldersSpaces\":100,\"UsedEnterpriseStoragePersonalFoldersSpaces\":40}";
            var totals = new CloudFoldersTotals();

            totals.BindEnterpriseStorageStats(5);

            Assert.Equal(5, totals.Folders.QuotaUsedValue);
            Assert.Equal(7, totals.Folders.QuotaUsedOthersValue);
            Assert.Equal(8, totals.Folders.QuotaAvailable);
            Assert.Equal(290, totals.SpaceAvailable.QuotaUsedValue);
            Assert.Equal(350, totals.SpaceAvailable.QuotaUsedOthersValue);
            Assert.Equal(1100, totals.SpaceAvailable.QuotaValue);
            Assert.Equal(460, totals.SpaceAvailable.QuotaAvailable);
            Assert.Equal("/esCynedexCloudFolders/GetStatisticsByOrganization", _server.Paths[0]);
            Assert.Contains("\"itemId\":5", _server.Bodies[0]);

            _server.Answers["/esCynedexCloudFolders/GetStatisticsByOrganization"] =
                "{\"AllocatedEnterpriseStorageFolders\":-1,\"AllocatedEnterpriseStorageSpace\":1000,\"AllocatedEnterpriseStoragePersonalFoldersSpaces\":-1}";
            totals = new CloudFoldersTotals();
            totals.BindEnterpriseStorageStats(5);

            Assert.Equal(-1, totals.SpaceAvailable.QuotaValue);
            Assert.Equal(0, totals.Folders.QuotaAvailable);
        }

        [Fact]
        public void ANewApiClientsIdAndSecretReachTheOffice365SettingsThatRegisterIt()
        {
            // As the enterprise server writes the result (camel-cased names); the settings page stores the two values.
            _server.Answers["/esMicrosoftOnlineServices/O365RegisterNewApiClient"] =
                "{\"clientId\":\"99999999-8888-7777-6666-555555555555\",\"clientSecret\":\"s3cret\",\"isSuccess\":true,\"errorCodes\":[],\"infoMessages\":[]}";

            var result = ES.Services.MicrosoftOnline.O365RegisterNewApiClient(5);

            Assert.True(result.IsSuccess);
            Assert.Equal(new Guid("99999999-8888-7777-6666-555555555555"), result.ClientId);
            Assert.Equal("s3cret", result.ClientSecret);
        }
    }
}
