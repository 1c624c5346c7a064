namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Represents a paginal list of Exchange Online Public Folders.
    /// </summary>
    public class ExchangeOnlinePublicFoldersPaged : PageItemsResult<ExchangeOnlinePublicFolder>
    {
    }
}
