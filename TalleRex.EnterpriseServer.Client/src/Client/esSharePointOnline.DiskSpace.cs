using System.Globalization;
using System.Linq;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The error-code form of the sites' disk space call that the portal's StorageUsage screen makes: the server's
    /// result object unpacked, its account-check code (the one error code the server sends, as an invariant number)
    /// handed back as errorCode, 0 otherwise.
    /// </summary>
    public partial class esSharePointOnline : ServiceProxy
    {
        public SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpace(int itemId, out int errorCode)
        {
            var result = GetSharePointOnlineSitesDiskSpace(itemId);
            errorCode = 0;
            if (result != null && !result.IsSuccess && result.ErrorCodes != null && result.ErrorCodes.Count > 0)
                int.TryParse(result.ErrorCodes.First(), NumberStyles.Integer, CultureInfo.InvariantCulture, out errorCode);
            return result?.Value;
        }

        // The one-argument form the site collection editor calls (it reads no details): withDetails false.
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId)
        {
            return GetAllSharePointOnlineSiteCollections(itemId, false);
        }
    }
}
