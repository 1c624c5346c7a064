using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// A stored IP geolocation lookup.
    /// </summary>
    public class IpGeolocationDataDbModel
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string Domains { get; set; }
        public bool LocationExists { get; set; }
        public string LocationFullText { get; set; }
        public string LocationCountry { get; set; }
        public string LocationRegion { get; set; }
        public string LocationCity { get; set; }
        public string LocationPostalCode { get; set; }
        public double? LocationLatitude { get; set; }
        public double? LocationLongitude { get; set; }
        public string LocationTimezone { get; set; }
        public string LocationGeonameId { get; set; }
        public string AsAsn { get; set; }
        public string AsName { get; set; }
        public string AsRoute { get; set; }
        public string AsDomain { get; set; }
        public string AsType { get; set; }
        public string Isp { get; set; }
        public string ConnectionType { get; set; }
        public string ExternalIp { get; set; }
        public string FullJson { get; set; }
        // The IpGeolocationData row's dates (TalleRex.EnterpriseServer.DataBase Migration3094); the refresh age is read from WhoisLastRefreshedDate.
        public DateTime? WhoisLastRefreshedDate { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }
}
