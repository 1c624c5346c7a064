/*
 * Receiver states, numbered Disabled 0, Enabled 1, NotSpecified 2.
 */
namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor
{
    public enum ReceiverStatus
    {
        Disabled,
        Enabled,
        NotSpecified
    }
}
