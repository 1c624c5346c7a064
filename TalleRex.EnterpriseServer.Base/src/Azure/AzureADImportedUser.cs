namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// An Entra ID user chosen for import into an organization, as the import task's ACCOUNTS
    /// parameter carries it (JSON array).
    /// </summary>
    public class AzureADImportedUser
    {
        public string UserPrincipalName { get; set; }

        public string DisplayName { get; set; }
    }
}
