/*
 * Status enums for Azure operations and provider registration; values count from zero in
 * declaration order.
 */
namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public enum AsyncOperationStatus
    {
        Succeeded,
        Failed,
        Canceled,
        Creating,
        Deleting
    }
    public enum RegistrationState
    {
        Registered,
        NotRegistered,
        Registering,
        UnRegistering
    }
}
