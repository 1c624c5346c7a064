/*
 * A ticket's summary and description, plus an Unavailable text for tickets whose text was not
 * returned.
 */
using TalleRex.EnterpriseServer.Base.Common;


namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseOrganizationTicketText
    {
        public int TicketId { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Unavailable { get; set; }

        /// <summary>
        /// True only when Unavailable is null, so even an empty string marks the ticket
        /// unavailable.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return Unavailable == null;
            }
        }
    }
}
