namespace TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline
{
    using O365Settings = TalleRex.Providers.HostedSolution.OrganizationO365Settings;

    /// <summary>
    /// The Skype for Business Online part of the Microsoft 365 provider contract (a base of IMicrosoftOnlineServices):
    /// the calls the server agent's MicrosoftOnlineServices service hands on (TalleRex.Providers.WebServices), as the provider (TalleRex.Providers.MicrosoftOnline) implements
    /// them.
    /// </summary>
    public interface ISkypeOnlineService
    {
        SkypeOnlineUser[] GetSkypeOnlineUsers(O365Settings o365Settings);
        SkypeOnlineUser[] GetSkypeOnlineUser(O365Settings o365Settings, string userPrincipalName, string objectId);
        SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(O365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId);
        TalleRex.Providers.Common.BoolResult SetSkypeOnlineUserPlan(O365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId, SkypeOnlineUserPlan plan);
        string[] GetSkypeOnlinePolicyList(O365Settings o365Settings, TalleRex.Providers.HostedSolution.LyncPolicyType type, string name);
        TenantFederationSettings GetFederationSettings(O365Settings o365Settings);
        TenantFederationSettings SetFederationSettings(O365Settings o365Settings, TenantFederationSettings federationSettings);
        FederationDomain[] GetFederationDomains(O365Settings o365Settings);
        FederationDomain[] AddFederationDomain(O365Settings o365Settings, string domainName);
        FederationDomain[] RemoveFederationDomain(O365Settings o365Settings, FederationDomain domain);
        FederationDomain[] ChangeFederationDomain(O365Settings o365Settings, string domainOld, string domainNew, TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline.DomainStatus status);
        FederationDomain[] SetFederationExternalAccessType(O365Settings o365Settings, TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline.FederationExternalAccessType accessType);
        void SetFederationAllowPublicUsers(O365Settings o365Settings, bool allowPublicUsers);
    }
}
