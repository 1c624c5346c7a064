/*
 * State record with an identifier and a name, nested inside its country.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiCompanyState
    {
        public int Id { get; set; }

        public string Identifier { get; set; }

        public string Name { get; set; }

        public ConnectWiseApiCompanyCountry Country { get; set; }
    }
}
