using System.Data;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.WhoisApi;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.Servers
{
    // The domain members DomainExpirationTask calls in the forms it calls them.
    public partial interface IServerController
    {
        List<DomainInfo> GetDomains(int packageId, bool recursive, bool checkDns);
        DomainInfo WhoisAndUpdateDomainInfo(DomainInfo domain, DateTime? registrarExpires, bool ignoreResetAutoRenew, bool useWhoisXmlApi, bool forcedLookup = false);
        DataTable GetExternalDnsDomains();
    }

    public partial class ServerController
    {
        /// <summary>
        /// GetDomains, and with checkDns each domain's DNS state: enabled when its zone is hosted here, the name servers the
        /// public resolvers answer for it (DnsToolTip), valid unless that answer names a server outside its space's
        /// "NameServers" setting (no answer, or no setting, is not judged).
        /// </summary>
        public List<DomainInfo> GetDomains(int packageId, bool recursive, bool checkDns)
        {
            List<DomainInfo> domains = GetDomains(packageId, recursive);
            if (!checkDns)
                return domains;

            var expectedByPackage = new Dictionary<int, HashSet<string>>();
            foreach (DomainInfo domain in domains)
            {
                domain.DnsEnabled = domain.ZoneItemId > 0;
                domain.DnsValid = true;
                if (!domain.DnsEnabled)
                    continue;

                if (!expectedByPackage.TryGetValue(domain.PackageId, out HashSet<string> expected))
                {
                    string setting = _packageController.Value.GetPackageSettings(domain.PackageId, "NameServers")?["NameServers"];
                    expected = new HashSet<string>((setting ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                        .Select(NameServer), StringComparer.OrdinalIgnoreCase);
                    expectedByPackage[domain.PackageId] = expected;
                }

                var answer = _externalDnsResolver.Value.Resolve(domain.DomainName, DnsRecordType.NS);
                List<string> actual = answer.Success
                    ? answer.Records.Select(r => NameServer(r.RecordData)).Where(ns => ns.Length > 0).ToList()
                    : new List<string>();
                domain.DnsToolTip = string.Join(", ", actual);
                domain.DnsValid = actual.Count == 0 || expected.Count == 0 || actual.All(expected.Contains);
            }

            return domains;
        }

        private static string NameServer(string name) => (name ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();

        /// <summary>
        /// Looks the domain up (the WhoisXmlApi service, else plain WHOIS; forcedLookup asks the service for a fresh answer) and
        /// stores its creation date, expiration date and registrar (UpdateDomainWhoisData); the local registrar's own expiration
        /// date, when given, wins. A lookup that answers nothing stores no dates, which the expiration task reads as a domain
        /// that does not exist. DomainInfo holds no auto-renew flag, so ignoreResetAutoRenew has nothing to reset.
        /// </summary>
        public DomainInfo WhoisAndUpdateDomainInfo(DomainInfo domain, DateTime? registrarExpires, bool ignoreResetAutoRenew, bool useWhoisXmlApi, bool forcedLookup = false)
        {
            DateTime? created, expires;
            string registrar;
            if (useWhoisXmlApi)
            {
                var record = new WhoisApiClient(_taskManager, _systemController, _userController, _securityContext)
                    .LookupDomain(domain.DomainName, true, forcedLookup);
                created = record?.CreatedDate;
                expires = record?.ExpiresDate;
                registrar = record?.RegistrarName;
            }
            else
            {
                string whois = GetWhois(domain.DomainName, false);
                created = WhoisDate(whois, "Creation Date", "Created On", "Registered On");
                expires = WhoisDate(whois, "Registry Expiry Date", "Registrar Registration Expiration Date", "Expiration Date", "Expiry Date", "Expires On");
                registrar = WhoisField(whois, "Registrar");
            }

            return UpdateDomainWhoisData(domain, created, registrarExpires ?? expires, registrar);
        }

        /// <summary>The value of the first "Name: value" line of a WHOIS answer whose name is one of these (case aside).</summary>
        private static string WhoisField(string text, params string[] names)
        {
            foreach (string line in (text ?? string.Empty).Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && names.Contains(line.Substring(0, colon).Trim(), StringComparer.OrdinalIgnoreCase))
                {
                    string value = line.Substring(colon + 1).Trim();
                    if (value.Length > 0)
                        return value;
                }
            }
            return null;
        }

        private static DateTime? WhoisDate(string text, params string[] names)
            => DateTime.TryParse(WhoisField(text, names), global::System.Globalization.CultureInfo.InvariantCulture,
                global::System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime date) ? date : null;

        /// <summary>
        /// The domains whose DNS is not hosted here (no zone), subdomains, pointers and instant aliases aside, with the user
        /// that owns each one's space: columns DomainID, DomainName, Username and NS (empty: nothing stores a looked-up value,
        /// so the expiration task resolves it).
        /// </summary>
        public DataTable GetExternalDnsDomains()
        {
            using var db = _dbContextFactory.Create();
            var rows = db.Domains
                .Where(d => d.ZoneItemID == null && !d.IsSubDomain && !d.IsDomainPointer && !d.IsInstantAlias)
                .Select(d => new { d.DomainID, d.DomainName, Username = d.Package.User.Username })
                .OrderBy(d => d.Username).ThenBy(d => d.DomainName)
                .ToList();

            var table = new DataTable("Domains");
            table.Columns.Add("DomainID", typeof(int));
            table.Columns.Add("DomainName", typeof(string));
            table.Columns.Add("Username", typeof(string));
            table.Columns.Add("NS", typeof(string));
            foreach (var row in rows)
                table.Rows.Add(row.DomainID, row.DomainName, row.Username, string.Empty);
            return table;
        }
    }
}
