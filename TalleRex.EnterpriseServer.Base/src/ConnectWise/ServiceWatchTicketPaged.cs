/*
 * Concrete paged result of ServiceWatchTicket that adds no members to PageItemsResult.
 */
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    public class ServiceWatchTicketPaged : PageItemsResult<ServiceWatchTicket>
    {
    }
}
