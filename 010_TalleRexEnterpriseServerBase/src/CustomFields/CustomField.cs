namespace TalleRex.EnterpriseServer.Base.CustomFields
{
    /// <summary>
    /// A custom field of an organization (handed through by the web API; no line reads a member).
    /// </summary>
    public class CustomField
    {
    }
}
