/*
 * One page of tickets: the reported total and the items on this page.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketsPage
    {
        public int Total { get; set; }
        /// <summary>
        /// Starts empty so callers can enumerate it without a null check.
        /// </summary>
        public List<ConnectWiseApiTicket> Items { get; set; } = [];
    }
}
