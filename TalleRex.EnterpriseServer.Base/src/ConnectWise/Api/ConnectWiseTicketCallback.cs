/*
 * A callback registration for tickets; the constructor fixes every field except the URL passed in.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseTicketCallback : ConnectWiseApiCallbackEntry
    {
        public ConnectWiseTicketCallback(string url)
        {
            this.Description = "TalleRex Ticket Callback";
            this.Type = "ticket";
            this.Level = "owner";
            this.Url = url;
            this.ObjectId = 1;
        }
    }
}
