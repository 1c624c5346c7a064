/*
 * Country record with an id, a name and a country code.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiCompanyCountry
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string CountryCode { get; set; }
    }
}
