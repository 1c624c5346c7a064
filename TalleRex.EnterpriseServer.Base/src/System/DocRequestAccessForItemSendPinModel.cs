/*
 * Plain data holder pairing an access token Guid with an integer user id.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.System
{
    public class DocRequestAccessForItemSendPinModel
    {
        public Guid AccessTokenGuid { get; set; }

        public int UserId { get; set; }
    }
}
