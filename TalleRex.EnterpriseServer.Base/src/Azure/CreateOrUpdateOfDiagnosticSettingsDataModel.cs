namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// The diagnostic setting of an organization's Log Analytics workspace to create or update.
    /// </summary>
    public class CreateOrUpdateOfDiagnosticSettingsDataModel
    {
        public int ItemId { get; set; }

        public string WorkspaceId { get; set; }

        public string DiagnosticSettingName { get; set; }
    }
}
