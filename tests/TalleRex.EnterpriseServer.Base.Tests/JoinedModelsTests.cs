using System.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Licensing;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Ecommerce;
using Xunit;
using StorageStatus = TalleRex.EnterpriseServer.Base.StorageSpaces.WebsiteMigrationStorageStatus;
using ServiceStatus = TalleRex.EnterpriseServer.Base.StorageSpaces.WebsiteMigrationServiceStatus;

namespace TalleRex.EnterpriseServer.Base.Tests
{
    /// <summary>
    /// Jobs of TalleRex.EnterpriseServer.Base's models: kept secrets, strong-auth types, licences, payment profiles and website migration.
    /// </summary>
    public class JoinedModelsTests
    {
        [Fact]
        public void ABlankSecretKeepsTheStoredOneOnlyWhenItsUseExistingFlagIsSet()
        {
            var stored = new FtpAccount { Password = "stored-secret" };

            var keep = SecretFields.KeepExisting(new FtpAccount { Password = "", UseExistingPassword = true }, stored);
            Assert.Equal("stored-secret", keep.Password);
            // The flag is consumed.
            Assert.False(keep.UseExistingPassword);

            var clear = SecretFields.KeepExisting(new FtpAccount { Password = "", UseExistingPassword = false }, stored);
            Assert.Equal("", clear.Password);
        }

        [Fact]
        public void TheEnforcedStrongAuthTypesAreReadByTheIdsTheSettingsStore()
        {
            // TalleRex.EnterpriseServer.DataBase's Migration3286 stores PhoneAppNotification as 5 and TwoWayVoiceMobile as 7.
            var types = EmsSettingsHelper.GetEmsSettingsEnforceStrongAuthTypes(
                new OrganizationAzureSecuritySettings { EmsSettingsEnforceStrongAuthType = "5, 7, x" });
            Assert.Equal(new[] { "PhoneAppNotification", "TwoWayVoiceMobile" }, types.Select(t => t.AzureValue));

            // A user's method is matched by its directory value, ignoring case; an unknown one comes back as id 0.
            Assert.Equal(8, EmsSettingsHelper.ParseUserMfaMethodType(" twowayvoiceoffice ").Id);
            var unknown = EmsSettingsHelper.ParseUserMfaMethodType("SomethingNew");
            Assert.Equal(0, unknown.Id);
            Assert.Equal("SomethingNew", unknown.Name);
            Assert.Equal(5, EmsSettingsHelper.ParseUserPreferredMfaMethod("push").Id);
        }

        [Fact]
        public void ALicenceReadsBackFromTheTextItIsWrittenAs()
        {
            var text = LicenseManager.LicenseToString(new LicenseFile { Id = 3, Name = "Contoso", Email = "a@b.c" });

            var license = LicenseManager.GetLicenseFromString(text);

            Assert.Equal(3, license.Id);
            Assert.Equal("Contoso", license.Name);
            Assert.Equal("a@b.c", license.Email);
        }

        [Fact]
        public void APaymentProfileShowsACreditAccountByNameAndACardByItsLastDigits()
        {
            var credit = new EsCustomerPaymentProfile { CreditAccount = new CustomerPaymentProfileCeditAccount { CreditAccountName = "Main" } };
            Assert.Equal("Credit Account: Main", credit.ToString());
            Assert.Equal("Main", credit.ToString(false));

            var card = new EsCustomerPaymentProfile { CreditCard = new CustomerPaymentProfileCreditCard { CardNumber = "4111111111111111" } };
            Assert.Equal("Credit Card: ****1111", card.ToString());
            Assert.Equal("****1111", card.ToString(false));
        }

        [Fact]
        public void AWebsiteToMigrateIsComparedWithTheTargetSpaceAndService()
        {
            var site = new TalleRex.Providers.Base.Web.WebSite { Id = 4, Name = "site", StorageSpaceId = 2, ServiceId = 9 };

            var onTarget = new SpaceMigrationWebsite(site, 2, 9);
            Assert.Equal(StorageStatus.SameStorageSpace, onTarget.StorageStatus);
            Assert.Equal(ServiceStatus.SameService, onTarget.ServiceStatus);

            var elsewhere = new SpaceMigrationWebsite(site, 3, 9);
            Assert.Equal(StorageStatus.DifferentStorageSpace, elsewhere.StorageStatus);
            Assert.Equal(ServiceStatus.SameService, elsewhere.ServiceStatus);
        }
    }
}
