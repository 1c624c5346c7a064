using System;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices;
using CreateO365UserResult = TalleRex.Providers.HostedSolution.CreateO365UserResult;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Calls of IMicrosoftOnlineServices that the enterprise server's Office 365 sync makes (administrative units,
    /// subscriptions, users): each posts its arguments under the provider method's parameter names and throws when
    /// the server agent reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public AadAdministrativeUnit[] GetAllAdministrativeUnits(string tenantId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AadAdministrativeUnit[], object>(EnviromentHelper.GetAllAdministrativeUnits, new { tenantId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public AadAdministrativeUnit CreateAdministrativeUnit(string tenantId, AadAdministrativeUnit administrativeUnit)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AadAdministrativeUnit, object>(EnviromentHelper.CreateAdministrativeUnit, new { tenantId, administrativeUnit }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void UpdateAdministrativeUnit(string tenantId, AadAdministrativeUnit administrativeUnit)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateAdministrativeUnit, new { tenantId, administrativeUnit }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void DeleteAdministrativeUnit(string tenantId, string administrativeUnitId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteAdministrativeUnit, new { tenantId, administrativeUnitId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public string[] GetAdministrativeUnitUsers(string tenantId, string administrativeUnitId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetAdministrativeUnitUsers, new { tenantId, administrativeUnitId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void AddAdministrativeUnitMember(string tenantId, string administrativeUnitId, string userPrincipalName, string azureObjectId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.AddAdministrativeUnitMember, new { tenantId, administrativeUnitId, userPrincipalName, azureObjectId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveMemberFromAdministrativeUnit(string tenantId, string administrativeUnitId, string userPrincipalName, string azureObjectId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveMemberFromAdministrativeUnit, new { tenantId, administrativeUnitId, userPrincipalName, azureObjectId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        // The provider's activeSubscriptionsOnly is false here: the callers filter the subscriptions themselves.
        public MosSubscription[] GetMosSubscriptionsSimplify(OrganizationO365Settings settings, bool activeSubscriptionsOnly = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MosSubscription[], object>(EnviromentHelper.GetMosSubscriptionsSimplify, new { settings, activeSubscriptionsOnly }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public CreateO365UserResult RestoreO365UserFromRecycleBin(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CreateO365UserResult, object>(EnviromentHelper.RestoreO365UserFromRecycleBin, new { settings, userPrincipalName, azureObjectId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        // The provider's form that also hands the user's directory details.
        public CreateO365UserResult CreateO365User(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired, OrganizationUser organizationUser)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CreateO365UserResult, object>(EnviromentHelper.CreateO365User,
                new { orgSettings, userPrincipalName, azureObjectId, orgDistinguishedName, managerPrincipalName, managerAzureObjectId, passwordNeverExpired, organizationUser }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
