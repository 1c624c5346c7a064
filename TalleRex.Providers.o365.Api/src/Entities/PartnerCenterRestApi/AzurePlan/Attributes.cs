/*
 * Plain holder for an object type name.
 */
namespace TalleRex.Providers.o365.Api.Entities.PartnerCenterRestApi.AzurePlan
{
    public class Attributes
    {
        public string ObjectType { get; set; }
    }
    public class PricesSheets
    {
    }
}
