using System;
using System.Net;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi;
using TalleRex.Providers.o365.Api.Http;
using Xunit;

namespace TalleRex.Providers.o365.Api.Tests
{
    /// <summary>
    /// The request layer the Azure Resource Manager clients share, against a stand-in at the
    /// base address it is given.
    /// </summary>
    public class AzureRestApiRequestManagerTests
    {
        [Fact]
        public async Task Get_ReadsTheResourceList()
        {
            using (var service = new HttpStandIn(r =>
                (200, "{\"value\":[{\"id\":\"/subscriptions/s1/resourceGroups/rg1/providers/Microsoft.Network/virtualNetworks/vn1\",\"name\":\"vn1\",\"type\":\"Microsoft.Network/virtualNetworks\",\"location\":\"westeurope\"}]}")))
            {
                var manager = new AzureRestApiRequestManager(new Uri(service.Url));

                var result = await manager.Get<ResourceListResult>("subscriptions/s1/resources?api-version=2018-02-01", "application/json", new HeaderParameters { { "Authorization", "Bearer t" } });

                var resource = Assert.Single(result.Resources);
                Assert.Equal("vn1", resource.Name);
                Assert.Equal("westeurope", resource.Location);
            }
        }

        [Fact]
        public async Task FailedReply_BecomesAzureRestApiException()
        {
            using (var service = new HttpStandIn(r =>
                (404, "{\"error\":{\"code\":\"ResourceGroupNotFound\",\"message\":\"Resource group 'rg1' could not be found.\"}}")))
            {
                var manager = new AzureRestApiRequestManager(new Uri(service.Url));

                var error = await Assert.ThrowsAsync<AzureRestApiException>(() =>
                    manager.Get<ResourceListResult>("subscriptions/s1/resourceGroups/rg1/resources", "application/json", new HeaderParameters()));

                Assert.Equal(404, error.Code);
                Assert.Equal("Resource group 'rg1' could not be found.", error.Message);
            }
        }

        [Fact]
        public async Task FailedReply_CarriesTheServiceErrorCode()
        {
            using (var service = new HttpStandIn(r =>
                (409, "{\"error\":{\"code\":\"ResourceGroupBeingDeleted\",\"message\":\"The resource group is being deleted.\"}}")))
            {
                var manager = new AzureRestApiRequestManager(new Uri(service.Url));

                var error = await Assert.ThrowsAsync<AzureRestApiException>(() =>
                    manager.Get<ResourceListResult>("subscriptions/s1/resourceGroups/rg1/resources", "application/json", new HeaderParameters()));

                Assert.Equal("ResourceGroupBeingDeleted", error.ErrorCode);
            }
        }

        [Fact]
        public async Task GetStatusCode_ReportsAMissingResourceWithoutThrowing()
        {
            using (var service = new HttpStandIn(r => (404, "")))
            {
                var manager = new AzureRestApiRequestManager(new Uri(service.Url));

                var status = await manager.GetStatusCode("subscriptions/s1/resourceGroups/rg1", new HeaderParameters());

                Assert.Equal(HttpStatusCode.NotFound, status);
            }
        }
    }
}
