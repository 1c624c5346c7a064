// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/ExchangeOnlineServices/ExchangeOnlinePublicFoldersPaged.cs).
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
