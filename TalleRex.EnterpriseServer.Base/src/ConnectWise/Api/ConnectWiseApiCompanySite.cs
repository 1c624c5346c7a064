using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// A site (address) of a company.
    /// </summary>
    public class ConnectWiseApiCompanySite
    {
        public int Id { get; set; }
        public int CompanyId { get; set; }
        public string Name { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public bool Inactive { get; set; }
        public ConnectWiseApiCompanyCountry Country { get; set; }
        public ConnectWiseApiCompanyState State { get; set; }
        public DateTimeOffset? LastUpdated { get; set; }
    }
}
