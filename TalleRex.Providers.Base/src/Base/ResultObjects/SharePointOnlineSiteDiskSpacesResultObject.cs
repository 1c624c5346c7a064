using System;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.Providers.Base.ResultObjects
{
    /// <summary>
    /// The storage used by each SharePoint Online site of a tenant, or the errors that stopped the read.
    /// </summary>
    [Serializable]
    public class SharePointOnlineSiteDiskSpacesResultObject : ValueResultObject<SharePointOnlineSiteDiskSpace[]>
    {
    }
}
