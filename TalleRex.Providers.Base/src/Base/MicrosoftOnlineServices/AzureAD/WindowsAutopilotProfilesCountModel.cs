/*
 * Result wrapper carrying a single long profile count that starts at zero with HasErrors false.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class WindowsAutopilotProfilesCountModel : GeneralApiErrorModel
    {
        public WindowsAutopilotProfilesCountModel()
        {
            this.HasErrors = false;
            this.Count = 0;
        }

        public long Count { get; set; }
    }
}
