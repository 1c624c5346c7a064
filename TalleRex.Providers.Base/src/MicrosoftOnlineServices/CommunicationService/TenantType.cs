namespace TalleRex.Providers.MicrosoftOnlineServices.CommunicationService
{
    /// <summary>
    /// The kind of tenant a communication belongs to; it carries the value only.
    /// </summary>
    public enum TenantType
    {
    }
}
