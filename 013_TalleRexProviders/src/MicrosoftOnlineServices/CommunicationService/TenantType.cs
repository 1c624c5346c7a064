namespace TalleRex.Providers.MicrosoftOnlineServices.CommunicationService
{
    /// <summary>
    /// The kind of tenant a communication belongs to; declared by no folder, and no line names a
    /// member, so it carries the value only.
    /// </summary>
    public enum TenantType
    {
    }
}
