/*
 * String values for the identity type field; ExternalGroup matches the customer lookup query.
 */
namespace TalleRex.Providers.o365.Api.Entities.CrestApi.Enums
{
    public class CrestCustomerTypes
    {
        public const string Tenant = "tenant";
        public const string ExternalGroup = "external_group";
    }
}
