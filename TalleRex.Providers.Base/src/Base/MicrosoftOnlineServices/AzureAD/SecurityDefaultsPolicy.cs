/*
 * Holds a security defaults policy's name, description and enabled flag, with inherited error
 * state.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class SecurityDefaultsPolicy : GeneralApiErrorModel
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
    }
}
