/*
 * Builds a per-domain report of email-security and DNS mail settings for customer hosting spaces,
 * and renders it as an Excel workbook. PrepareReportData walks customers, then their packages,
 * then each package's ordinary domains. For each domain it combines MX records, package-level
 * email-security data and SPF, DKIM and DMARC TXT records into one report item.
 * GenerateReportExcel sorts those items by customer and hands header and data rows to the Exchange
 * controller's spreadsheet helpers. Progress and errors go through the task manager, and failures
 * are caught per customer, package and domain so one bad entry does not stop the report.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Core.Common.Providers.Base.DNS;
using TalleRex.Core.Common.Providers.Base.DomainLookup;
using TalleRex.CoreEnterpriseServer.Base.Domain;
using TalleRex.CoreEnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer;

namespace TalleRex.CoreEnterpriseServer.Code.DomainsReport
{
    public class UnprotectedDomainsReportLogic : IUnprotectedDomainsReportLogic
    {
        /// <summary>
        /// Domains whose trimmed name ends with this suffix, compared case-insensitively, are left
        /// out of the report; for example "example.onmicrosoft.com" is skipped.
        /// </summary>
        private const string ExcludeDomainsEndWith = ".OnMicrosoft.com";
        /// <summary>
        /// Every dependency is wrapped in Lazy, so a controller is only resolved the first time its
        /// Value is read inside a report run.
        /// </summary>
        private Lazy<ITaskManager> _taskManager;
        private Lazy<IUserController> _userController;
        private Lazy<IPackageController> _packageController;
        private Lazy<IServerController> _serverController;
        private Lazy<IEmailSecurityController> _emailSecurityController;
        private Lazy<TalleRex.EnterpriseServer.IExchangeServerController> _exchangeServerController;
        private Lazy<IDomainRegistrarController> _domainRegistrarController;

        public UnprotectedDomainsReportLogic(Lazy<ITaskManager> taskManager, Lazy<IUserController> userController,
            Lazy<TalleRex.EnterpriseServer.IExchangeServerController> exchangeServerController,
            Lazy<IPackageController> packageController, Lazy<IServerController> serverController,
            Lazy<IEmailSecurityController> emailSecurityController, Lazy<IDomainRegistrarController> domainRegistrarController)
        {
            _domainRegistrarController = domainRegistrarController;
            _taskManager = taskManager;
            _userController = userController;
            _packageController = packageController;
            _serverController = serverController;
            _emailSecurityController = emailSecurityController;
            _exchangeServerController = exchangeServerController;
        }

        /// <summary>
        /// Returns one item per checked domain in traversal order (customer, package, domain),
        /// skipping instant aliases, domain pointers and excluded suffixes. A domain that throws is
        /// logged and left out. An error outside the domain loop skips the rest of that package or
        /// customer, but items already added are kept.
        /// </summary>
        public List<UnprotectedDomainsReportItem> PrepareReportData()
        {
            var list = new List<UnprotectedDomainsReportItem>();
            var customers = _userController.Value.GetUsers(1, true, false);
            _taskManager.Value.Write($"Customers Count:{customers.Count}");
            foreach (var customer in customers)
            {
                _taskManager.Value.Write($"Start for Customer:'{customer.UserName}'");
                try
                {
                    var packages = _packageController.Value.GetPackages(customer.UserId);
                    _taskManager.Value.Write($"Packages Count:{packages.Count}");
                    foreach (var package in packages)
                    {
                        _taskManager.Value.Write($"Start for Package:'{package.PackageName}'");
                        try
                        {
                            // These four values describe the package, not the domain. They start
                            // empty and are fetched while the first domain is processed, then
                            // reused for the rest of the package's domains. A package with no
                            // remaining domains makes none of these calls.
                            PackageContext packageContext = null;
                            // Nullable so that null means "not yet checked", which is separate
                            // from a checked answer of false.
                            bool? isEmailSecurityServiceExist = null;
                            ExternalFQDN emailSecurityMXRecords = null;
                            List<EmailSecurityRoute> emailSecurityRoutes = null;

                            var domains = _serverController.Value.GetDomains(package.PackageId, false).Where(x =>
                                x.IsInstantAlias == false && x.IsDomainPointer == false).ToList();
                            _taskManager.Value.Write($"Domains Count:{domains.Count}");
                            domains = domains.Where(x => x.DomainName.Trim().ToLower().EndsWith(ExcludeDomainsEndWith.ToLower()) == false).ToList();
                            _taskManager.Value.Write($"Domains Cound after excluding '{ExcludeDomainsEndWith}': {domains.Count}");
                            foreach (var domain in domains)
                            {
                                _taskManager.Value.Write($"Checking domain :'{domain.DomainName}'");
                                try
                                {
                                    // Blank MX values are dropped, so a domain whose MX entries
                                    // are all empty ends up with an empty joined string.
                                    List<DnsRecordInfo> domainMxRecords = _serverController.Value
                                        .GetDomainDnsRecords(domain.DomainId, DnsRecordType.MX).Where(r =>
                                            string.IsNullOrWhiteSpace(r.Value) == false).ToList();
                                    if (packageContext == null)
                                    {
                                        packageContext = _packageController.Value.GetPackageContext(package.PackageId);
                                    }

                                    if (isEmailSecurityServiceExist.HasValue == false)
                                    {
                                        isEmailSecurityServiceExist =
                                            packageContext.Groups.ContainsKey("EmailSecurity");
                                    }

                                    // A null result from the service is not cached, so the call is
                                    // repeated for each later domain in the package.
                                    if (emailSecurityMXRecords == null)
                                    {
                                        emailSecurityMXRecords = _emailSecurityController.Value
                                            .GetEmailSecurityServiceMXRecord(package.PackageId);
                                    }

                                    if (emailSecurityRoutes == null)
                                    {
                                        emailSecurityRoutes = _emailSecurityController.Value
                                            .GetEmailSecurityRoutesByPackageId(package.PackageId);
                                    }

                                    // MX values are joined with commas into one string for
                                    // ExternalFQDN. The spreadsheet later reads its Items and
                                    // writes one per line.
                                    var domainMXRecords = new ExternalFQDN(string.Join(",",
                                        domainMxRecords.Select(x => x.Value)));
                                    var item = new UnprotectedDomainsReportItem()
                                    {
                                        CustomerName = customer.UserName,
                                        SpaceName = package.PackageName,
                                        DomainName = domain.DomainName,
                                        DomainMXRecords = domainMXRecords,
                                        IsEmailSecurityServiceExist = isEmailSecurityServiceExist.Value,
                                        EmailSecurityServiceMXRecords = emailSecurityMXRecords
                                    };
                                    // Without the EmailSecurity group, the enabled flag keeps its
                                    // default and the route fields stay unset, which the
                                    // spreadsheet shows as "No" and empty cells.
                                    if (isEmailSecurityServiceExist.Value)
                                    {
                                        // The three values below are read from the domain object
                                        // after it and the package routes are passed to
                                        // GetDomainInfo, so they must not be read before this
                                        // call.
                                        _emailSecurityController.Value.GetDomainInfo(domain, emailSecurityRoutes);
                                        item.IsEmailSecurityServiceEnabled = domain.EmailSecurity;
                                        item.EmailRouteName = domain.EmailSecurityRouteName;
                                        item.EmailRouteDestinations = domain.EmailSecurityDestinations;
                                    }
                                    // PopulateDomainTXTRecords catches its own errors, so a TXT
                                    // lookup failure still lets the item be added, just without
                                    // the TXT lists.
                                    PopulateDomainTXTRecords(item, package.PackageId, domain.DomainId);

                                    list.Add(item);
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.Value.WriteError(ex, $"Error on checking domain:'{domain.DomainName}'");
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError(ex);
                        }
                        _taskManager.Value.Write($"End for Package:'{package.PackageName}'");
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex);
                }
                _taskManager.Value.Write($"End for Customer:'{customer.UserName}'");
            }

            return list;
        }

        /// <summary>
        /// Keeps non-blank records whose trimmed text starts with the prefix, ignoring case. For
        /// example "  v=spf1 include:x -all" matches "v=SPF". The returned strings are the
        /// original, untrimmed values.
        /// </summary>
        private static List<string> ParseDomainTxtRecords(List<string> domainTxtRecords, string startWith)
        {
            return domainTxtRecords.Where(x =>
                string.IsNullOrWhiteSpace(x) == false && x.Trim().ToLower().StartsWith(startWith.ToLower())).ToList();
        }

        /// <summary>
        /// Fills the DKIM, SPF and DMARC lists on the item from the domain's TXT records. When the
        /// package has the registrar service and the domain maps to a registered domain id, the
        /// records come from the registrar. Otherwise they come from the first table of the raw DNS
        /// zone data.
        /// </summary>
        private void PopulateDomainTXTRecords(UnprotectedDomainsReportItem reportItem, int packageId, int domainId)
        {
            try
            {
                List<string> domainTxtRecords;
                // The registered-id lookup runs before ServiceExists is checked, so it is called
                // even for packages without the registrar service.
                int? registredDomainId =
                    _domainRegistrarController.Value.GetRegistredDomainIdByCynedexDomainId(domainId);
                if (_domainRegistrarController.Value.ServiceExists(packageId) && registredDomainId.HasValue)
                {
                    domainTxtRecords = _domainRegistrarController.Value.GetDnsRecords(packageId, registredDomainId.Value)
                        .Where(x => x.RecordType == DnsRecordType.TXT).Select(x => x.RecordData).ToList();
                }
                else
                {
                    domainTxtRecords = new List<string>();

                    var records = _serverController.Value.GetRawDnsZoneRecords(domainId);
                    if (records != null && records.Tables.Count > 0)
                    {
                        // Record types are matched by text, ignoring case, against the TXT enum
                        // name. A DBNull RecordData is not null and turns into an empty string,
                        // which ParseDomainTxtRecords then drops as blank.
                        foreach (DataRow row in records.Tables[0].Rows)
                        {
                            if (row["RecordType"] != null)
                            {
                                if (row["RecordType"].ToString().ToLower() == DnsRecordType.TXT.ToString().ToLower() &&
                                    row["RecordData"] != null)
                                {
                                    domainTxtRecords.Add(row["RecordData"].ToString());
                                }
                            }
                        }
                    }
                }

                // One record list is split three ways by prefix. A TXT record that matches none of
                // the prefixes is simply not reported.
                reportItem.DomainTxtDkimRecords = ParseDomainTxtRecords(domainTxtRecords, "v=DKIM");
                reportItem.DomainTxtSpfRecords = ParseDomainTxtRecords(domainTxtRecords, "v=SPF");
                reportItem.DomainTxtDmarcRecords = ParseDomainTxtRecords(domainTxtRecords, "v=DMARC");
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex, $"Error on parsing domain:'{domainId}' TXT records");
            }
        }
        
        /// <summary>
        /// Returns the workbook bytes. Rows are sorted by customer name, and OrderBy is stable, so
        /// one customer's domains keep their package and domain order.
        /// </summary>
        public byte[] GenerateReportExcel()
        {
            var rows = PrepareReportData().OrderBy(c => c.CustomerName).ToList();

            var graph = _exchangeServerController.Value.GetSimpleGraphics(System.Drawing.GraphicsUnit.Pixel);
            var font = _exchangeServerController.Value.GetSimpleFont();
            // The header takes row id 1 and data rows follow from 2, because rowId is
            // post-incremented for each row built.
            uint rowId = 1;
            List<double> columnSize;
            // The header's column widths start the shared columnSize list, which every data row's
            // widths are merged into and which is finally passed to the workbook generator.
            var headerRow = _exchangeServerController.Value.SingleRow(graph, font, out columnSize, rowId++,
                "Customer Name",
                "Space Name",

                "Domain Name",
                "Email Security Service Exist",
                "Email Security Enabled",
                "MX Records Equal",

                "Domain MX",
                "Email Security Service MX",
                "Email Route Name",
                "Email Route Destinations",
                "Domain DKIM",
                "Domain SPF",
                "Domain DMARC"
            );
            var userIdRows = new List<Row>();

            foreach (var row in rows)
            {
                List<double> singleColumnSize;
                // The values must stay in the same order and count as the thirteen header titles,
                // or cells land under the wrong heading.
                var singleRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(
                    graph, font, out singleColumnSize, rowId++,
                    row.CustomerName,
                    row.SpaceName,

                    row.DomainName,
                    row.IsEmailSecurityServiceExist ? "Yes" : "No",
                    row.IsEmailSecurityServiceEnabled ? "Yes" : "No",
                    row.MxRecordsEqual ? "Yes" : "No",

                    row.DomainMXRecords == null ? string.Empty : string.Join("\n", row.DomainMXRecords.Items),
                    row.EmailSecurityServiceMXRecords == null ? string.Empty : string.Join("\n", row.EmailSecurityServiceMXRecords.Items),
                    row.EmailRouteName,
                    row.EmailRouteDestinations == null || row.EmailRouteDestinations.Length == 0 ? string.Empty : string.Join("\n", row.EmailRouteDestinations),
                    row.DomainTxtDkimRecords == null || row.DomainTxtDkimRecords.Count == 0 ? string.Empty : string.Join("\n", row.DomainTxtDkimRecords),
                    row.DomainTxtSpfRecords == null || row.DomainTxtSpfRecords.Count == 0 ? string.Empty : string.Join("\n", row.DomainTxtSpfRecords),
                    row.DomainTxtDmarcRecords == null || row.DomainTxtDmarcRecords.Count == 0 ? string.Empty : string.Join("\n", row.DomainTxtDmarcRecords)

                );

                // Every cell gets the wrap-text style, without which the newline-separated values
                // would not show as separate lines.
                foreach (Cell cell in singleRow.Elements<Cell>())
                    cell.StyleIndex = EnterpriseServer.OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_WRAP_TEXT;

                _exchangeServerController.Value.MergeColumnInfo(columnSize, singleColumnSize);

                userIdRows.Add(singleRow);
            }

            // The title, header, data rows and merged column widths together make up the single
            // report sheet.
            return _exchangeServerController.Value.GenerateExcelReportGeneral(
                "Unprotected Domains List", 
                headerRow,
                userIdRows.ToArray(), columnSize);
        }

    }

    
}
