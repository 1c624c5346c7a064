using System;
using TalleRex.Providers.SharePoint;

namespace TalleRex.Providers.Base.ResultObjects
{
    /// <summary>
    /// The storage used by each hosted SharePoint site collection of an organization, or the errors that stopped the read
    /// (the on-premises counterpart of SharePointOnlineSiteDiskSpacesResultObject).
    /// </summary>
    [Serializable]
    public class SharePointSiteDiskSpacesResultObject : ValueResultObject<SharePointSiteDiskSpace[]>
    {
    }
}
