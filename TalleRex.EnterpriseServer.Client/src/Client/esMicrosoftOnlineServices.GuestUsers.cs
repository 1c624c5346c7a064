using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esMicrosoftOnlineServices call of the portal's guest user grid, in the form the grid makes it.
    /// </summary>
    public partial class esMicrosoftOnlineServices
    {
        /// <summary>
        /// Every guest user, whenever they last signed in.
        /// </summary>
        public GuestUsersPaged GetGuestUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return GetGuestUsersPaged(itemId, NoLoginFilter.All, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }
    }
}
