namespace TalleRex.EnterpriseServer.Base.SmileBack
{
    /// <summary>
    /// Represents the settings required to configure Smile Back Police integration.
    /// </summary>
    public class SmileBackPoliceSettingsModel
    {
        /// <summary>
        /// Only this flag is a value type. The string fields stay null until set.
        /// </summary>
        public bool IntegrationEnabled { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
