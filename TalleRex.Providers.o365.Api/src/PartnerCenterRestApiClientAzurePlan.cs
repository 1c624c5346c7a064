/*
 * Calls the Partner Center REST API for Azure plan data: a customer subscription's Azure
 * entitlements, mapped to the billing-layer entity, and a price sheet returned as raw JSON. Each
 * call takes headers from GetRequiredHeaders, sends a GET through a new RequestManager and blocks
 * on the result.
 */
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.o365.Api.Entities.PartnerCenterRestApi.AzurePlan;
using Newtonsoft.Json.Linq;
using AzurePlanEntitlement = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzurePlanEntitlement;

namespace TalleRex.Providers.o365.Api
{
    public class PartnerCenterRestApiClientAzurePlan : PartnerCenterRestApiClientBase
    {
        public PartnerCenterRestApiClientAzurePlan(string partnerId, string cspApplicationId, string cspApplicationSecret, string refreshToken)
            : base(partnerId, cspApplicationId, cspApplicationSecret, refreshToken)
        {
        }

        public AzurePlanEntitlement[] GetAzureEntitlements(string tenantId, string subscriptionId)
        {
            var headerParameters = GetRequiredHeaders();
            
            // The tenant and subscription ids are concatenated directly into the path under
            // v1/customers.
            var entitlementsResponse = Task.Run(async () => await RequestManager.Get<AzureEntitlementResponse>("v1/customers/" + tenantId + "/subscriptions/" + subscriptionId + "/azureentitlements ", "application/json", headerParameters)).Result;

            // Each entitlement is copied through Convert, keeping the response order.
            return entitlementsResponse.Entitlements.Select(Convert).ToArray();
        }

        /// <summary>
        /// Copies only Id, FriendlyName, SubscriptionId and Status.
        /// </summary>
        private static AzurePlanEntitlement Convert(AzureEntitlement entitlement)
        {
            return new AzurePlanEntitlement
            {
                Id = entitlement.Id,
                FriendlyName = entitlement.FriendlyName,
                SubscriptionId = entitlement.SubscriptionId,
                Status = entitlement.Status
            };
        }

        public JObject GetPricesSheets(string market, string pricesSheetView)
        {
            var headerParameters = GetRequiredHeaders();

            // For market "US" and view "azure_consumption", the path becomes
            // v1/sales/pricesheets(Market='US',PricesheetView='azure_consumption')/$value.
            return Task.Run(async () => await RequestManager.Get<JObject>("v1/sales/pricesheets(Market='" + market + "',PricesheetView='" + pricesSheetView + "')/$value", "application/json", headerParameters)).Result;
        }
    }
}
