using System.Collections.Generic;
using System.Reflection;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The ConnectWise sync of organization locations and company sites: how a site's address becomes a
    // location's and a location's becomes a site's, through ConnectWiseSyncTaskLogic's own builders.
    public class ConnectWiseSyncLocationTests
    {
        private static T Call<T>(string name, params object[] args) =>
            (T)typeof(ConnectWiseSyncTaskLogic).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        [Fact]
        public void SiteBecomesLocation_CountryCodeWinsOverName_StateIdentifierOverName_PlaceholderAddressCleared()
        {
            var countries = new List<Country> { new Country { Name = "Canada", Code = "CA" } };
            var byCode = new ConnectWiseApiCompanySite
            {
                Name = "Head office", AddressLine1 = "1 Main St", City = "Ottawa", Zip = "K1A",
                Country = new ConnectWiseApiCompanyCountry { CountryCode = "US", Name = "Canada" },
                State = new ConnectWiseApiCompanyState { Identifier = "", Name = "Ontario" }
            };
            var location = Call<OrganizationLocation>("BuildOrganizationLocation", 7, byCode, countries);
            Assert.Equal((7, "Head office", "1 Main St", "Ottawa", "K1A"), (location.ItemId, location.LocationName, location.Address, location.City, location.Zip));
            Assert.Equal(("US", "Ontario"), (location.Country, location.State));

            var byName = new ConnectWiseApiCompanySite { Name = "Branch", AddressLine1 = "2 Side Rd", Country = new ConnectWiseApiCompanyCountry { Name = " canada " } };
            Assert.Equal("CA", Call<OrganizationLocation>("BuildOrganizationLocation", 7, byName, countries).Country);

            var placeholder = new ConnectWiseApiCompanySite { Name = "Empty", AddressLine1 = " " };
            Assert.Equal(string.Empty, Call<OrganizationLocation>("BuildOrganizationLocation", 7, placeholder, countries).Address);
        }

        [Fact]
        public void LocationBecomesSite_CountryByCodeThenName_StateOnlyWithinThatCountry_EmptyWithoutCountry()
        {
            var canada = new ConnectWiseApiCompanyCountry { Id = 2, CountryCode = "CA", Name = "Canada" };
            var countries = new List<ConnectWiseApiCompanyCountry> { new ConnectWiseApiCompanyCountry { Id = 1, CountryCode = "US", Name = "United States" }, canada };
            var states = new List<ConnectWiseApiCompanyState>
            {
                new ConnectWiseApiCompanyState { Id = 10, Identifier = "ON", Country = new ConnectWiseApiCompanyCountry { Id = 1 } },
                new ConnectWiseApiCompanyState { Id = 11, Identifier = "ON", Country = canada }
            };
            var company = new ConnectWiseApiCompany { Id = 5 };

            var location = new OrganizationLocation { LocationName = "Head office", Address = "1 Main St", Country = "XX", State = "on" };
            var site = Call<ConnectWiseApiCompanySite>("BuildCompanySite", location, "Canada", company, countries, states);
            Assert.Equal((5, "Head office", "1 Main St"), (site.CompanyId, site.Name, site.AddressLine1));
            Assert.Same(canada, site.Country);
            Assert.Equal(11, site.State.Id);

            var unknownCountry = new OrganizationLocation { LocationName = "Branch", Country = "XX", State = "ON" };
            var empty = Call<ConnectWiseApiCompanySite>("BuildCompanySite", unknownCountry, null, company, countries, states);
            Assert.Null(empty.State);
            Assert.True(Call<bool>("IsCompanySiteEmpty", empty));
        }
    }
}
