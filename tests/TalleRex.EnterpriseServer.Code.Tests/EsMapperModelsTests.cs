using System;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.HostedSolution;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // EsMapper's parts that wait on the chat-assistant, price-list and SharePoint models (EsMapper.ConnectWiseTickets, .VeeamAndManageEngine, o365.To).
    public class EsMapperModelsTests
    {
        [Fact]
        public void OneDriveShortcutGetsTheSiteIdTheProviderGivesItsUrlAndZeroWithoutUrl()
        {
            const string url = "https://contoso.sharepoint.com/sites/finance";
            var row = new SharepointOnlineOneDriveShortcutsEntity { Id = 4, OrgItemId = 9, SiteUrl = url, ListName = "Documents" };

            var shortcut = EsMapper.ToSharepointOnlineOneDriveShortcut(row);

            // The provider (SharePointOnlineApiClient.GetSiteCollecion) finds a site by the hash of its URL.
            Assert.Equal(url.GetHashCode(), shortcut.SiteId);
            Assert.Equal("Documents", shortcut.ListName);
            Assert.Equal(0, EsMapper.ToSharepointOnlineOneDriveShortcut(new SharepointOnlineOneDriveShortcutsEntity { SiteUrl = null }).SiteId);
            Assert.Null(EsMapper.ToSharepointOnlineOneDriveShortcut(null));
        }

        [Fact]
        public void PriceListRowBecomesASoftwareOfferWithOnePriceAndItsProductUrl()
        {
            var row = new SoftwareOffer
            {
                OfferId = "DG7GMGF0D7FV:0002", ProductId = "DG7GMGF0D7FV", ProductTitle = "Visio LTSC Professional 2024",
                Currency = "EUR", UnitPrice = 12.5, ErpPrice = 15
            };

            var offer = row.ToO365Offer();

            Assert.Equal("Visio LTSC Professional 2024", offer.DisplayName);
            Assert.Equal("ProductId/DG7GMGF0D7FV", offer.OfferUrl);
            Assert.Equal("Software", offer.UnitType);
            Assert.True(offer.AlwaysFullQuota);
            var price = Assert.Single(offer.Prices);
            Assert.Equal(("DG7GMGF0D7FV:0002", "EUR", 12.5, 15d), (price.OfferId, price.Currency, price.ListPrice, price.ErpPrice));
            Assert.Empty(offer.PrerequisiteOffersIds);
        }

        [Fact]
        public void BotUserTakesPersonalFolderOnlyFromYesAndNoExpiryFromMinValue()
        {
            var user = new OrganizationUserExtra
            {
                PersonalFolder = "Yes", RealPasswordExpirationDateTime = DateTime.MinValue, RealPasswordNeverExpires = true,
                BusinessPhone = "+49 30 1234", Extension1 = "12", LocationName = "Berlin",
                Manager = new OrganizationUser { DisplayName = "Ann Lee", UserPrincipalName = "ann@contoso.com" }
            };

            var bot = EsMapper.ToBotUser(user);

            Assert.False(bot.HasPersonalFolder);
            Assert.Null(bot.PasswordExpirationDateTime);
            Assert.True(bot.PasswordNeverExpires);
            Assert.Equal(("+49 30 1234", "12", "Berlin"), (bot.PhoneNumber, bot.PhoneNumberExtension, bot.Location));
            Assert.Equal(("Ann Lee", "ann@contoso.com"), (bot.ManagerName, bot.ManagerEmail));

            user.PersonalFolder = "yes";
            user.RealPasswordExpirationDateTime = new DateTime(2027, 1, 31);
            bot = EsMapper.ToBotUser(user);
            Assert.True(bot.HasPersonalFolder);
            Assert.Equal(new DateTime(2027, 1, 31), bot.PasswordExpirationDateTime);
            Assert.Null(EsMapper.ToBotUser(null));
        }
    }
}
