/*
 * Routes zone and record operations for one domain in a package either to the local DNS server
 * that holds the domain's zone or to the domain registrar's DNS service. The constructor only
 * stores the package id and domain name; the package, domain, shopper id and service ids are
 * fetched on first read and cached for the instance's lifetime. Each zone and record operation
 * first checks Enabled and then branches on IsLocal. On the registrar side, record additions and
 * deletions read the current record set, change it in memory and write it back.
 */
using System;
using System.Web.Services.Protocols;

using System.Linq;
using TalleRex.Providers.DNS;
using Collections = System.Collections.Generic;
using TalleRex.Providers.DomainLookup;
using TalleRex.Providers.DomainRegistrar;
using IOptionalDnsProvider = TalleRex.Providers.DomainRegistrar.DomainRegistrar;

namespace TalleRex.EnterpriseServer.Code.DomainRegistrar
{
    /// <summary>
    /// Summary description for OptionalDnsController.
    /// 
    /// This class has possibility to process DNS depending on current user setting - Optional DNS provider
    /// </summary>
    public class OptionalDnsController
    {
        readonly int _packageId;
        readonly string _domainName;
        /// <summary>
        /// The nullable and reference fields below are lazy caches filled by the properties and
        /// never cleared, so one instance does not see changes made after its first read.
        /// </summary>
        private int? _localServiceId;
        private int? _registrarServiceId;
        private string _shopperId;
        private PackageInfo _package;
        private DomainInfo _localDomain;

        public OptionalDnsController (int packageId, string domainName)
        {
            _packageId = packageId;
            _domainName = domainName;
        }

        private PackageInfo Package
        {
            get { return _package ?? (_package = PackageController.GetPackage (_packageId)); }
        }

        private string ShopperId
        {
            // The shopper id belongs to the package's owning user and is passed to every registrar
            // call.
            get { return _shopperId ?? (_shopperId = DomainRegistrarDataProvider.Inst.GetShopperId (Package.UserId)); }
        }

        public int LocalServiceId
        {
            // Read from the package item of the domain's zone and cached in the field, so later
            // reads skip the lookup.
            get { return _localServiceId ?? (int?) (_localServiceId = PackageController.GetPackageItem (LocalDomain.ZoneItemId).ServiceId) ?? (int) (_localServiceId = 0); }
        }

        public int RegistrarServiceId
        {
            // Cached after the first read; a value of 0 makes Enabled false for any domain that
            // has no local zone.
            get { return _registrarServiceId ?? (int?) (_registrarServiceId = DomainRegistrarDataProvider.Inst.GetPackageServiceId (_packageId, null)) ?? (int) (_registrarServiceId = 0); }
        }

        public int ServiceId
        {
            get { return IsLocal ? LocalServiceId : RegistrarServiceId; }
        }

        public DomainInfo LocalDomain
        {
            get { return _localDomain ?? (_localDomain = ServerController.GetDomain (_domainName)); }
        }

        public bool IsLocal
        {
            // A domain counts as local when it has a zone item; otherwise the registrar service
            // handles its DNS.
            get { return LocalDomain.ZoneItemId > 0; }
        }

        public bool Enabled
        {
            get { return (IsLocal && LocalServiceId > 0) || (!IsLocal && RegistrarServiceId > 0); }
        }
        #region Initialization

        /// <summary>
        /// Each call builds a new DNS provider proxy bound to LocalServiceId.
        /// </summary>
        private Providers.DNS.DNSServer GetDnsServer ()
        {
            var dns = new Providers.DNS.DNSServer ();
            ServiceProviderProxy.Init (dns, LocalServiceId);
            return dns;
        }

        private T GetRegistrarServer<T> (Func<IOptionalDnsProvider, T> func)
        {
            var server = new Providers.DomainRegistrar.DomainRegistrar ();
            ServiceProviderProxy.Init (server, RegistrarServiceId);

            try
            {
                return func.Invoke (server);
            }
            catch (SoapException soapEx)
            {
                string errMsg = BusinessErrorCodes.GetMessage (soapEx);
                throw BusinessErrorCodes.Throw (new String[] { errMsg });
            }
        }

        private void GetRegistrarServer (Action<IOptionalDnsProvider> act)
        {
            // Wraps the action in a function that returns null, so both overloads share the proxy
            // setup and fault handling.
            GetRegistrarServer<object> (o =>
            {
                act (o);
                return null;
            });
        }

        #endregion

        #region User zones

        public bool ZoneExists ()
        {
            if (!Enabled)
                return false;

            // For a registrar domain no call is made: an enabled controller reports the zone as
            // existing.
            return !IsLocal || GetDnsServer ().ZoneExists (_domainName);
        }

        public void AddPrimaryZone (String[] secondaryServers, string[] notifyRequests = null)
        {
            if (!Enabled) return;

            // Zone creation and deletion act only on local zones; for registrar domains these
            // methods do nothing.
            if (IsLocal)
            {
                GetDnsServer ().AddPrimaryZone (_domainName, secondaryServers, notifyRequests);
            }
        }

        public void AddSecondaryZone (String[] masterServers)
        {
            if (!Enabled) return;

            if (IsLocal)
            {
                GetDnsServer ().AddSecondaryZone (_domainName, masterServers);
            }
        }

        public void DeleteZone ()
        {
            if (!Enabled) return;

            if (IsLocal)
            {
                GetDnsServer ().DeleteZone (_domainName);
            }
        }

        public void UpdateSoaRecord (string host, string primaryNsServer, string primaryPerson)
        {
            if (!Enabled) return;

            if (IsLocal)
            {
                GetDnsServer ().UpdateSoaRecord (_domainName, host, primaryNsServer, primaryPerson);
            }
            else
            {
                // Only the primary name server and responsible person go to the registrar; host is
                // not sent, and this record is the only SOA record passed.
                GetRegistrarServer (s =>
                              s.UpdateDnsRecordsByType (ShopperId, _domainName,
                                  DnsRecordType.SOA,
                                  new[]
                                      {
                                          new DnsSOARecord
                                          {
                                              PrimaryNsServer = primaryNsServer,
                                              PrimaryPerson = primaryPerson
                                          }
                                      })
                    );
            }
        }

        public DnsRecord[] GetZoneRecords ()
        {
            if (!Enabled) return new DnsRecord[] { };

            if (IsLocal)
            {
                return GetDnsServer ().GetZoneRecords (_domainName);
            }

            // The registrar list is returned without its SOA record, which GetDnsSOARecord reads
            // on its own.
            return GetRegistrarServer (s => s.GetDnsRecords (ShopperId, _domainName, null, null))
                .Where (o=> o.RecordType != DnsRecordType.SOA)
                .ToArray ();
        }

        public DnsSOARecord GetDnsSOARecord ()
        {
            if (!Enabled) return null;

            if (IsLocal)
            {
                return GetDnsServer ().GetDnsSOARecord (_domainName);
            }

            // First throws InvalidOperationException if the registrar returns no SOA record, and
            // the as cast gives null if the first record is not a DnsSOARecord.
            return GetRegistrarServer (s => s.GetDnsRecords (ShopperId, _domainName, DnsRecordType.SOA, null)).First () as DnsSOARecord;
        }

        public void SetDnsSOARecord (DnsSOARecord soaRec)
        {
            if (!Enabled) return;

            if (IsLocal)
            {
                GetDnsServer ().SetDnsSOARecord (_domainName, soaRec);
            }
            else
            {
                GetRegistrarServer (s =>
                               s.UpdateDnsRecordsByType (ShopperId, _domainName, DnsRecordType.SOA, new[] { soaRec }));
            }
        }

        public void AddZoneRecord (DnsRecord record)
        {
            if (!Enabled) return;

            if (IsLocal)
            {
                GetDnsServer ().AddZoneRecord (_domainName, record);
            }
            else
            {
                // The full record list is read so the new record can be merged with existing
                // records of the same type and name; e.g. two A records for www plus a new one
                // sends three A records for www to UpdateDnsRecords.
                var items1 = GetRegistrarServer (o => o.GetDnsRecords (ShopperId, _domainName)).ToList ();
                items1.Add (record);

                GetRegistrarServer (o => o.UpdateDnsRecords (ShopperId, _domainName, record.RecordType, record.RecordName,
                    items1.Where (o1 => o1.RecordType == record.RecordType && o1.RecordName == record.RecordName).ToArray ()));
            }
        }

        private void UpdateRegistrarRecords (DnsRecordType type, string name, Collections.List<DnsRecord> items)
        {
        }

        public void AddZoneRecords (DnsRecord[] records)
        {
            if (!Enabled) return;

            if (IsLocal)
            {
                GetDnsServer ().AddZoneRecords (_domainName, records);
            }
            else
            {
                // Existing and new records are sent together as the complete set; duplicates of
                // existing records are not checked.
                var items = GetRegistrarServer (o => o.GetDnsRecords (ShopperId, _domainName)).ToList ();
                items.AddRange (records);
                GetRegistrarServer (o => o.UpdateAllDnsRecords (ShopperId, _domainName, items.ToArray ()));
            }
        }

        public void DeleteZoneRecord (DnsRecord record)
        {
            if (!Enabled) return;

            if (IsLocal)
            {
                GetDnsServer ().DeleteZoneRecord (_domainName, record);
            }
            else
            {
                var items = GetRegistrarServer (o => o.GetDnsRecords (ShopperId, _domainName)).ToList ();
                // Records match by RecordIdentifier only; the complete list is written back even
                // when no match was found.
                var item = items.FirstOrDefault (o => o.RecordIdentifier == record.RecordIdentifier);

                if (item != null) items.Remove (item);
                GetRegistrarServer (o => o.UpdateAllDnsRecords (ShopperId, _domainName, items.ToArray ()));
            }
        }

        public void DeleteZoneRecords (DnsRecord[] records)
        {
            if (!Enabled) return;

            if (IsLocal)
            {
                GetDnsServer ().DeleteZoneRecords (_domainName, records);
            }
            else
            {
                var items = GetRegistrarServer (o => o.GetDnsRecords (ShopperId, _domainName)).ToList ();
                foreach (var record in records)
                {
                    // Each given record removes at most the first item with its identifier, and
                    // the registrar receives one write after all removals.
                    var item = items.FirstOrDefault (o => o.RecordIdentifier == record.RecordIdentifier);

                    if (item != null) items.Remove (item);
                }

                GetRegistrarServer (o => o.UpdateAllDnsRecords (ShopperId, _domainName, items.ToArray ()));
            }
        }
        #endregion
    }
}
