/*
 * One page of compact ticket rows, with paging taken from PageItemsResult.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.Common;


namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketTinyPaged : PageItemsResult<ConnectWiseApiTicketTiny>
    {
    }
}
