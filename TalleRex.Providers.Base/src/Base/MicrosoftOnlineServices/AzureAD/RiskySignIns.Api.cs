/*
 * Result wrapper pairing a list of RiskySignIn items with the error state inherited from
 * GeneralApiErrorModel.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class RiskySignInsModel : GeneralApiErrorModel
    {
        public RiskySignInsModel()
        {
            this.HasErrors = false;
            this.RiskySignIns = new List<RiskySignIn>();
        }

        public List<RiskySignIn> RiskySignIns { get; set; }
    }
}
