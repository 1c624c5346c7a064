using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using PeerPerm = TalleRex.Base.Access.PeerPerm;
using RoleAccessType = TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// The organization's Microsoft 365 tenant as its settings page keeps it: the customer administrator's password,
    /// its Azure plan subscription and the tenant's domains.
    /// </summary>
    public partial class esMicrosoftOnlineServicesController
    {
        [HttpPost, Access(PeerPerm.Service_Mailboxes_View, RoleAccessType.EnterpriseAdministrator)]
        public ResultObject SetO365CustomerPassword([OrgItemId] int itemId, string upn, string password, string azureObjectId = null, bool isNewCustomer = true)
        {
            return _microsoftOnlineServicesController.SetO365CustomerPassword(itemId, upn, password, azureObjectId, isNewCustomer);
        }

        [HttpPost, Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Read)]
        public PartnerSubscription GetCustomerAzurePlanSubscription([OrgItemId] int itemId)
        {
            return _azureSubscriptionsController.GetCustomerAzurePlanSubscription(itemId);
        }

        [HttpPost, Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Read)]
        public bool SubscriptionIsAzurePlan([OrgItemId] int itemId, string subscriptionId)
        {
            return _azureSubscriptionsController.SubscriptionIsAzurePlan(itemId, subscriptionId);
        }

        /// <summary>Brings the tenant's domains into the organization (domainsForImportOrNull null: all of them).</summary>
        [HttpPost, Access(PeerPerm.OrgDomains, RoleAccessType.Add)]
        public ResultObject SyncDomainsWithAAD([OrgItemId] int itemId, string[] domainsForImportOrNull)
        {
            return _office365SyncController.SyncDomainsWithAAD(itemId, domainsForImportOrNull);
        }
    }
}
