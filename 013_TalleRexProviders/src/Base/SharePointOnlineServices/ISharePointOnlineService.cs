namespace TalleRex.Providers.Base.SharePointOnlineServices
{
    /// <summary>
    /// The SharePoint Online part of the Microsoft 365 provider contract. The first commit names
    /// it as a base of IMicrosoftOnlineServices but declares none of its members here.
    /// </summary>
    public interface ISharePointOnlineService
    {
    }
}
