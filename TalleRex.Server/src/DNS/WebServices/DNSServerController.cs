using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.DNS;
namespace TalleRex.Providers.DNS.WebServices
{
    [GeneratedCode("TalleRex", "2.0.0.2586"), SecurityPolicy("ServerPolicy")]
    [RoutePrefix("DNSServer")]
    [DesignerCategory(""), DebuggerStepThrough, ToolboxItem(false)]
    public class DNSServerController : ApiController
    {
        private DNSServer _service = new DNSServer();
        [HttpGet]
        [Route("ZoneExists/{zoneName}")]
        public bool ZoneExists(string zoneName)
        {
            return _service.ZoneExists(zoneName);
        }
        [HttpGet]
        [Route("GetZones")]
        public string[] GetZones()
        {
            return _service.GetZones();
        }
        [FromBody]
        public class AddPrimaryZoneArgs
        {
            public string zoneName { get; set; }
            public string[] secondaryServers { get; set; }
            public string[] notifyServers { get; set; }
        }
        [HttpPost]
        [Route("AddPrimaryZone")]
        public void AddPrimaryZone([FromBody]AddPrimaryZoneArgs body)
        {
            _service.AddPrimaryZone(body.zoneName, body.secondaryServers, body.notifyServers);
        }
        [FromBody]
        public class AddSecondaryZoneArgs
        {
            public string zoneName { get; set; }
            public string[] masterServers { get; set; }
        }
        [HttpPost]
        [Route("AddSecondaryZone")]
        public void AddSecondaryZone([FromBody]AddSecondaryZoneArgs body)
        {
            _service.AddSecondaryZone(body.zoneName, body.masterServers);
        }
        [HttpDelete]
        [Route("DeleteZone/{zoneName}")]
        public void DeleteZone(string zoneName)
        {
            _service.DeleteZone(zoneName);
        }
        [FromBody]
        public class UpdateSoaRecordArgs
        {
            public string zoneName { get; set; }
            public string host { get; set; }
            public string primaryNsServer { get; set; }
            public string primaryPerson { get; set; }
        }
        [HttpPost]
        [Route("UpdateSoaRecord")]
        public void UpdateSoaRecord([FromBody]UpdateSoaRecordArgs body)
        {
            _service.UpdateSoaRecord(body.zoneName, body.host, body.primaryNsServer, body.primaryPerson);
        }
        [HttpGet]
        [Route("GetDnsSOARecord/{zoneName}")]
        public DnsSOARecord GetDnsSOARecord(string zoneName)
        {
            return _service.GetDnsSOARecord(zoneName);
        }
        [FromBody]
        public class SetDnsSOARecordArgs
        {
            public string zoneName { get; set; }
            public DnsSOARecord soaRec;
        }
        [HttpPost]
        [Route("SetDnsSOARecord")]
        public void SetDnsSOARecord([FromBody]SetDnsSOARecordArgs body)
        {
            _service.SetDnsSOARecord(body.zoneName, body.soaRec);
        }
        [HttpGet]
        [Route("GetZoneRecords/{zoneName}")]
        public DnsRecord[] GetZoneRecords(string zoneName)
        {
            return _service.GetZoneRecords(zoneName);
        }
        [FromBody]
        public class AddZoneRecordArgs
        {
            public string zoneName { get; set; }
            public DnsRecord record;
        }
        [HttpPost]
        [Route("AddZoneRecord")]
        public void AddZoneRecord([FromBody]AddZoneRecordArgs body)
        {
            _service.AddZoneRecord(body.zoneName, body.record);
        }
        [FromBody]
        public class DeleteZoneRecordArgs
        {
            public string zoneName { get; set; }
            public DnsRecord record;
        }
        [HttpPost]
        [Route("DeleteZoneRecord")]
        public void DeleteZoneRecord([FromBody]DeleteZoneRecordArgs body)
        {
            _service.DeleteZoneRecord(body.zoneName, body.record);
        }
        [FromBody]
        public class AddZoneRecordsArgs
        {
            public string zoneName { get; set; }
            public DnsRecord[] records { get; set; }
        }
        [HttpPost]
        [Route("AddZoneRecords")]
        public void AddZoneRecords([FromBody]AddZoneRecordsArgs body)
        {
            _service.AddZoneRecords(body.zoneName, body.records);
        }
        [FromBody]
        public class DeleteZoneRecordsArgs
        {
            public string zoneName { get; set; }
            public DnsRecord[] records { get; set; }
        }
        [HttpPost]
        [Route("DeleteZoneRecords")]
        public void DeleteZoneRecords([FromBody]DeleteZoneRecordsArgs body)
        {
            _service.DeleteZoneRecords(body.zoneName, body.records);
        }
    }
}
