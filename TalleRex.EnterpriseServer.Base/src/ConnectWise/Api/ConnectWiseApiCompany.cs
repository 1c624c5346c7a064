using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// A company of the ticketing system, by id and identifier.
    /// </summary>
    public class ConnectWiseApiCompany
    {
        public int Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public ConnectWiseApiCompanyContact DefaultContact { get; set; }
        public string TimeZone { get; set; }
    }
}
