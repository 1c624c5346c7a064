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
        public AadAdministrativeUnit[] GetAllAdministrativeUnits(string tenantId) =>
            Post<AadAdministrativeUnit[]>(EnviromentHelper.GetAllAdministrativeUnits, new { tenantId });

        public AadAdministrativeUnit CreateAdministrativeUnit(string tenantId, AadAdministrativeUnit administrativeUnit) =>
            Post<AadAdministrativeUnit>(EnviromentHelper.CreateAdministrativeUnit, new { tenantId, administrativeUnit });

        public void UpdateAdministrativeUnit(string tenantId, AadAdministrativeUnit administrativeUnit) =>
            Post(EnviromentHelper.UpdateAdministrativeUnit, new { tenantId, administrativeUnit });

        public void DeleteAdministrativeUnit(string tenantId, string administrativeUnitId) =>
            Post(EnviromentHelper.DeleteAdministrativeUnit, new { tenantId, administrativeUnitId });

        public string[] GetAdministrativeUnitUsers(string tenantId, string administrativeUnitId) =>
            Post<string[]>(EnviromentHelper.GetAdministrativeUnitUsers, new { tenantId, administrativeUnitId });

        public void AddAdministrativeUnitMember(string tenantId, string administrativeUnitId, string userPrincipalName, string azureObjectId) =>
            Post(EnviromentHelper.AddAdministrativeUnitMember, new { tenantId, administrativeUnitId, userPrincipalName, azureObjectId });

        public void RemoveMemberFromAdministrativeUnit(string tenantId, string administrativeUnitId, string userPrincipalName, string azureObjectId) =>
            Post(EnviromentHelper.RemoveMemberFromAdministrativeUnit, new { tenantId, administrativeUnitId, userPrincipalName, azureObjectId });

        // The provider's activeSubscriptionsOnly is false here: the callers filter the subscriptions themselves.
        public MosSubscription[] GetMosSubscriptionsSimplify(OrganizationO365Settings settings, bool activeSubscriptionsOnly = false) =>
            Post<MosSubscription[]>(EnviromentHelper.GetMosSubscriptionsSimplify, new { settings, activeSubscriptionsOnly });

        public CreateO365UserResult RestoreO365UserFromRecycleBin(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId) =>
            Post<CreateO365UserResult>(EnviromentHelper.RestoreO365UserFromRecycleBin, new { settings, userPrincipalName, azureObjectId });

        // The provider's form that also hands the user's directory details.
        public CreateO365UserResult CreateO365User(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired, OrganizationUser organizationUser)
            => Post<CreateO365UserResult>(EnviromentHelper.CreateO365User,
                new { orgSettings, userPrincipalName, azureObjectId, orgDistinguishedName, managerPrincipalName, managerAzureObjectId, passwordNeverExpired, organizationUser });
    }
}
