/*
 * Result wrapper that starts with HasErrors false and an empty, non-null list of RiskyUserModel
 * items.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class RiskyUsersModel : GeneralApiErrorModel
    {
        public RiskyUsersModel()
        {
            this.HasErrors = false;
            this.RiskyUsers = new List<RiskyUserModel>();
        }

        public List<RiskyUserModel> RiskyUsers { get; set; }
    }
}
