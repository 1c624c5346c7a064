using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class MicrosoftOnlineReportsTests
    {
        [Fact]
        public void TheCloudFoldersReportHasOneRowPerFolderUnderTheHeadersItsRowTypeNames()
        {
            var report = new List<CloudFoldersReport>
            {
                new CloudFoldersReport
                {
                    CustomerName = "Contoso",
                    CustomerEmail = "admin@contoso.test",
                    Organizations = new List<CloudFoldersReportItemOrganization>
                    {
                        new CloudFoldersReportItemOrganization
                        {
                            OrganizationName = "Contoso Ltd",
                            CloudFolders = new List<CloudFoldersReportItemFolder>
                            {
                                new CloudFoldersReportItemFolder { Name = "Finance", Quota = 10m, Size = 2.5m, SizeUnits = "GB", UsagePercentage = 25, FilesCount = 12 },
                                new CloudFoldersReportItemFolder { Name = "Sales", Quota = 5m, Size = 5m, SizeUnits = "GB", UsagePercentage = 100, FilesCount = -1 },
                            }
                        }
                    }
                }
            };

            var columns = new CloudFoldersReportManager(report, null).GenerateReportExcelData().ToDictionary(c => c.Name);

            Assert.Equal(new[] { "Contoso", "Contoso" }, columns["Customer Name"].Values);
            Assert.Equal(new[] { "Finance", "Sales" }, columns["Folder Name"].Values);
            Assert.Equal(new[] { "2.5 GB", "5 GB" }, columns["Folder Size"].Values);
            Assert.Equal(new[] { "25", "100" }, columns["Folder UsagePercentage"].Values);
            // A negative file count means the count is unknown and leaves the cell empty.
            Assert.Equal(new[] { "12", "" }, columns["Files Count"].Values);
        }

        [Fact]
        public void AnOrganizationWithoutFoldersGetsARowWithoutTheFoldersOfTheOrganizationBeforeIt()
        {
            var report = new List<CloudFoldersReport>
            {
                new CloudFoldersReport
                {
                    CustomerName = "Contoso",
                    CustomerEmail = "admin@contoso.test",
                    Organizations = new List<CloudFoldersReportItemOrganization>
                    {
                        new CloudFoldersReportItemOrganization
                        {
                            OrganizationName = "Contoso Ltd",
                            CloudFolders = new List<CloudFoldersReportItemFolder>
                            {
                                new CloudFoldersReportItemFolder { Name = "Finance", Quota = 10m, Size = 2.5m, SizeUnits = "GB", UsagePercentage = 25, FilesCount = 12 },
                            }
                        },
                        new CloudFoldersReportItemOrganization { OrganizationName = "Contoso Labs", CloudFolders = new List<CloudFoldersReportItemFolder>() },
                    }
                }
            };

            var columns = new CloudFoldersReportManager(report, null).GenerateReportExcelData().ToDictionary(c => c.Name);

            Assert.Equal(new[] { "Contoso Ltd", "Contoso Labs" }, columns["Organization Name"].Values);
            Assert.Equal("Finance", columns["Folder Name"].Values[0]);
            Assert.True(string.IsNullOrEmpty(columns["Folder Name"].Values[1]));
        }

        [Fact]
        public void SharePointStorageTicketsOpenAtTheQuotaAndCloseOnlyBelowAValidAutoCloseThreshold()
        {
            Assert.True(SharePointOnlineStorageTicketRules.ReachedLimit(true, 100));
            Assert.False(SharePointOnlineStorageTicketRules.ReachedLimit(true, 99.9));
            Assert.False(SharePointOnlineStorageTicketRules.ReachedLimit(false, 150));

            Assert.True(SharePointOnlineStorageTicketRules.DroppedBelowAutoCloseThreshold(true, 79.9, 80));
            Assert.False(SharePointOnlineStorageTicketRules.DroppedBelowAutoCloseThreshold(true, 80, 80));
            Assert.False(SharePointOnlineStorageTicketRules.DroppedBelowAutoCloseThreshold(true, 0, 0));
            Assert.False(SharePointOnlineStorageTicketRules.DroppedBelowAutoCloseThreshold(false, 10, 80));

            Assert.True(SharePointOnlineStorageTicketRules.IsAutoCloseThresholdValid(0));
            Assert.False(SharePointOnlineStorageTicketRules.IsAutoCloseThresholdValid(100));
            Assert.False(SharePointOnlineStorageTicketRules.IsAutoCloseThresholdValid(-1));
        }
    }
}
