/*
 * Result wrapper for SecureScoreModel items; a new instance has HasErrors false and an empty list.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class SecureScoresModel : GeneralApiErrorModel
    {
        public SecureScoresModel()
        {
            this.HasErrors = false;
            this.SecureScores = new List<SecureScoreModel>();
        }

        public List<SecureScoreModel> SecureScores { get; set; }
    }
}
