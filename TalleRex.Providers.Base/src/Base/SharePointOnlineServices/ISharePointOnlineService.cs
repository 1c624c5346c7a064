namespace TalleRex.Providers.Base.SharePointOnlineServices
{
    using O365Settings = TalleRex.Providers.HostedSolution.OrganizationO365Settings;
    using SiteCollection = TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection;

    /// <summary>
    /// The SharePoint Online part of the Microsoft 365 provider contract (a base of IMicrosoftOnlineServices): the
    /// calls the server agent's MicrosoftOnlineServices service hands on (TalleRex.Providers.WebServices), as the provider (TalleRex.Providers.MicrosoftOnline) implements them.
    /// </summary>
    public interface ISharePointOnlineService
    {
        void CreateSharePointOnlineSiteCollection(SiteCollection siteProps, O365Settings settings);
        void DeleteSharePointOnlineSiteCollection(SiteCollection siteProps, O365Settings settings);
        void UpdateSharePointOnlineStorageQuotas(SiteCollection siteProps, O365Settings settings);
        SiteCollection[] GetAllSharePointOnlineSiteCollections(O365Settings settings, bool withDetails);
        SiteCollection GetSiteCollecion(int siteId, O365Settings settings);
        TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpaces(O365Settings settings);
        double GetAvailableUsage(O365Settings settings);
        double GetTenantStorageQuota(O365Settings settings);
        TalleRex.Providers.MicrosoftOnlineServices.Office365.SpoUser[] GetCompanyAdministrators(O365Settings settings);
        int[] GetSharePointOnlineSupportedLanguages(O365Settings settings);
        bool VerifySharePointOnlineSiteAvailability(O365Settings settings);
    }
}
