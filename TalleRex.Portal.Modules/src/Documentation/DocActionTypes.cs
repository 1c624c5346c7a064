/*
 * Documentation actions: authorization at 1, then add/delete pairs for peers and user, location
 * and device tags; None, listed last, is 0, the default.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Models.Documentation;
using TalleRex.Providers.Database;

namespace TalleRex.Portal.Documentation
{
    public enum DocActionTypes
    {
        SetRequiresAuthorization = 1,
        AddPeersWithAccess = 2,
        DeletePeersWithAccess = 3,
        AddUsersTag = 4,
        DeleteUsersTag = 5,
        AddLocationsTag = 6,
        DeleteLocationsTag = 7,
        AddDevicesTag = 8,
        DeleteDevicesTag = 9,
        None = 0
    }
}
