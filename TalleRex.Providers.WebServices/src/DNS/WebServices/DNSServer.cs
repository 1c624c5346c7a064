// The "DNSServer" service that TalleRex.Server's DNSServerController creates with `new DNSServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Xml.Serialization;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.DNS;

namespace TalleRex.Providers.DNS.WebServices
{
    public class DNSServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.DNS.IDnsServer DNSServerProvider
        {
            get { return (TalleRex.Providers.DNS.IDnsServer)Provider; }
        }

        public bool ZoneExists(string zoneName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ZoneExists", ProviderSettings.ProviderName);
                var result = DNSServerProvider.ZoneExists(zoneName);
                TalleRex.Core.Log.WriteEnd("'{0}' ZoneExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ZoneExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetZones()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetZones", ProviderSettings.ProviderName);
                var result = DNSServerProvider.GetZones();
                TalleRex.Core.Log.WriteEnd("'{0}' GetZones", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetZones", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddPrimaryZone(string zoneName, string[] secondaryServers, string[] notifyServers)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddPrimaryZone", ProviderSettings.ProviderName);
                DNSServerProvider.AddPrimaryZone(zoneName, secondaryServers, notifyServers);
                TalleRex.Core.Log.WriteEnd("'{0}' AddPrimaryZone", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddPrimaryZone", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddSecondaryZone(string zoneName, string[] masterServers)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddSecondaryZone", ProviderSettings.ProviderName);
                DNSServerProvider.AddSecondaryZone(zoneName, masterServers);
                TalleRex.Core.Log.WriteEnd("'{0}' AddSecondaryZone", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddSecondaryZone", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteZone(string zoneName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteZone", ProviderSettings.ProviderName);
                DNSServerProvider.DeleteZone(zoneName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteZone", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteZone", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateSoaRecord(string zoneName, string host, string primaryNsServer, string primaryPerson)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateSoaRecord", ProviderSettings.ProviderName);
                DNSServerProvider.UpdateSoaRecord(zoneName, host, primaryNsServer, primaryPerson);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateSoaRecord", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateSoaRecord", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public DnsSOARecord GetDnsSOARecord(string zoneName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDnsSOARecord", ProviderSettings.ProviderName);
                var result = DNSServerProvider.GetDnsSOARecord(zoneName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDnsSOARecord", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDnsSOARecord", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetDnsSOARecord(string zoneName, DnsSOARecord soaRec)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDnsSOARecord", ProviderSettings.ProviderName);
                DNSServerProvider.SetDnsSOARecord(zoneName, soaRec);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDnsSOARecord", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDnsSOARecord", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public DnsRecord[] GetZoneRecords(string zoneName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetZoneRecords", ProviderSettings.ProviderName);
                var result = DNSServerProvider.GetZoneRecords(zoneName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetZoneRecords", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetZoneRecords", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddZoneRecord(string zoneName, DnsRecord record)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddZoneRecord", ProviderSettings.ProviderName);
                DNSServerProvider.AddZoneRecord(zoneName, record);
                TalleRex.Core.Log.WriteEnd("'{0}' AddZoneRecord", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddZoneRecord", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteZoneRecord(string zoneName, DnsRecord record)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteZoneRecord", ProviderSettings.ProviderName);
                DNSServerProvider.DeleteZoneRecord(zoneName, record);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteZoneRecord", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteZoneRecord", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddZoneRecords(string zoneName, DnsRecord[] records)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddZoneRecords", ProviderSettings.ProviderName);
                DNSServerProvider.AddZoneRecords(zoneName, records);
                TalleRex.Core.Log.WriteEnd("'{0}' AddZoneRecords", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddZoneRecords", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteZoneRecords(string zoneName, DnsRecord[] records)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteZoneRecords", ProviderSettings.ProviderName);
                DNSServerProvider.DeleteZoneRecords(zoneName, records);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteZoneRecords", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteZoneRecords", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
