/*
 * Links a domain to a route by their integer ids and carries its own Id.
 */
namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{
    public class SenderBasedRoute
    {
        public int Id { get; set; }

        public int DomainId { get; set; }

        public int RouteId { get; set; }
    }
}
