using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Represents a paginal list of Exchange Online Public Folders.
    /// </summary>
    public class ExchangeOnlinePublicFoldersPaged : PageItemsResult<ExchangeOnlinePublicFolder>
    {
    }
}
