using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// An IP address with its map image for mail templates: MapImage is the HTML tag that shows it and MapImageAttachment the inline image it refers to.
    /// </summary>
    public class IPGeolocationData
    {
        public string Ip { get; set; }
        public string MapImage { get; set; }
        public global::System.Net.Mail.Attachment MapImageAttachment { get; set; }
    }
}
