namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum WinAgentSettingsType
    {
        Workstation,
        Server,
        Custom,
        // TalleRex.EnterpriseServer.Code's WindowsAgentController.VeeamO365JobsAndSettingsChangedCommands names the profile pinned to its devices Client (the custom profile); .21 keeps
        // a Template apart from its parent (no stored profile has this type; numbered apart from the values added at the end).
        Client = Custom,
        Template = 4,
        /// <summary>
        /// Default is set apart at 99, so new types can go after Custom at 3 and onward without
        /// reaching it.
        /// </summary>
        Default = 99,
        // The names WindowsAgentDataProvider gives the global default profile and an item's own (custom) profile.
        Global = Default,
        Item = Custom,
        // A name that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController uses: an Intune device profile's settings.
        Device = 3,
        // The portal's policy editor (TalleRex.Portal.Modules ValreLor) names the user-made profile so: only it is renamed (TalleRex.EnterpriseServer.Code: "only a custom profile can be renamed"), copies are Custom.
        AdministrativeTemplateApplower = Custom
    }
}
