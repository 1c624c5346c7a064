/*
 * Wraps remote DNS zone management behind blocking calls. Each public method builds its endpoint
 * through EnviromentHelper, sends one GET, POST or DELETE through the ServiceProxy base class, and
 * waits for the reply with AsyncHelpers.RunSync. It checks IsSuccess and either throws or returns
 * the typed Data. No method keeps state between calls, so zones, SOA records and zone records can
 * be handled in any order, and each call stands alone.
 */
namespace TalleRex.CoreEsToServerProxy.Proxy
{
    using Base;
    using TalleRex.Base.BaseProxy.Base.Models;
    using Core.Common.Extensions;
    using TalleRex.Providers.Base.DNS;

    /// <summary>
    /// Gets its Send*RequestAsync helpers from ServiceProxy; every method here is a thin,
    /// synchronous wrapper over one of them.
    /// </summary>
    public class DNSServer : ServiceProxy
    {
        /// <summary>
        /// The server returns the existence flag as string data, and ToBool turns it into a bool. A
        /// failed request throws instead of returning false, so an error is never read as a missing
        /// zone.
        /// </summary>
        public bool ZoneExists(string zoneName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<string>(EnviromentHelper.ZoneExists(zoneName))
            );

            // A failure becomes a plain System.Exception carrying only the result.Error text, so
            // callers cannot catch a more specific exception type.
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data.ToBool();
        }

        /// <summary>
        /// EnviromentHelper.GetZones is used as a fixed member rather than called with arguments,
        /// so the request carries no parameters.
        /// </summary>
        public string[] GetZones()
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<string[]>(EnviromentHelper.GetZones)
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// The zone name and both server arrays go into the POST body as one anonymous object; the
        /// arrays are passed on as given.
        /// </summary>
        public void AddPrimaryZone(string zoneName, string[] secondaryServers, string[] notifyServers)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.AddPrimaryZone, new
                {
                    zoneName = zoneName,
                    secondaryServers = secondaryServers,
                    notifyServers = notifyServers
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// The zone name and the masterServers array go into the POST body as one anonymous object.
        /// </summary>
        public void AddSecondaryZone(string zoneName, string[] masterServers)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.AddSecondaryZone, new
                {
                    zoneName = zoneName,
                    masterServers = masterServers
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// The zone name is built into the endpoint by EnviromentHelper.DeleteZone, and the call is
        /// sent as a DELETE with no body.
        /// </summary>
        public void DeleteZone(string zoneName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendDeleteRequestAsync(EnviromentHelper.DeleteZone(zoneName))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public void UpdateSoaRecord(string zoneName, string host, string primaryNsServer, string primaryPerson)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.UpdateSoaRecord, new
                {
                    zoneName = zoneName,
                    host = host,
                    primaryNsServer = primaryNsServer,
                    primaryPerson = primaryPerson
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// The zone name goes into the endpoint, and the reply is typed directly as a DnsSOARecord.
        /// </summary>
        public DnsSOARecord GetDnsSOARecord(string zoneName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<DnsSOARecord>(EnviromentHelper.GetDnsSOARecord(zoneName))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// Sends the whole DnsSOARecord together with the zone name. A record read by
        /// GetDnsSOARecord has the matching type and can be changed and passed back here.
        /// </summary>
        public void SetDnsSOARecord(string zoneName, DnsSOARecord soaRec)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.SetDnsSOARecord, new
                {
                    zoneName = zoneName,
                    soaRec = soaRec
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public DnsRecord[] GetZoneRecords(string zoneName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<DnsRecord[]>(EnviromentHelper.GetZoneRecords(zoneName))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public void AddZoneRecord(string zoneName, DnsRecord record)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.AddZoneRecord, new
                {
                    zoneName = zoneName,
                    record = record
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Sent as a POST with the record object in the body. DeleteZone, by contrast, puts only a
        /// name into a DELETE endpoint.
        /// </summary>
        public void DeleteZoneRecord(string zoneName, DnsRecord record)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.DeleteZoneRecord, new
                {
                    zoneName = zoneName,
                    record = record
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// The whole array goes in one request, so one success check and at most one exception
        /// cover the entire batch.
        /// </summary>
        public void AddZoneRecords(string zoneName, DnsRecord[] records)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.AddZoneRecords, new
                {
                    zoneName = zoneName,
                    records = records
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public void DeleteZoneRecords(string zoneName, DnsRecord[] records)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.DeleteZoneRecords, new
                {
                    zoneName = zoneName,
                    records = records
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }
    }
}
