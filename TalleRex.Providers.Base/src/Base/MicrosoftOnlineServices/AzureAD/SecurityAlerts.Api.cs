/*
 * Result wrapper for SecurityAlert items held as an array; a new instance starts with HasErrors
 * false and Array.Empty rather than null.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class SecurityAlertsModel : GeneralApiErrorModel
    {
        public SecurityAlertsModel()
        {
            this.HasErrors = false;
            this.SecurityAlerts = Array.Empty<SecurityAlert>();
        }

        /// <summary>
        /// Security alerts of a tenant.
        /// </summary>
        public SecurityAlert[] SecurityAlerts { get; set; }
    }
}
