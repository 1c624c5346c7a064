/*
 * Counts, per Office 365 tenant, the licenses held by RDS users who can also launch a matching
 * Office, Visio or Project app from an RDS collection, and lists RDS users who can reach an Office
 * app but hold no ProPlus license. Both lists are rendered into Excel workbooks. Users come from
 * ProcessUsersOfAllOrganizations, and their RDS app lists come from GetUserRdsAvailableApps, which
 * shares the per-collection cache _rdsCollectinsApps across both scans. QmthReportGenerate is the
 * only method that clears that cache. The four cell styles are registered once in the constructor
 * on a single ExcelReportGenerator, which both export methods reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.RemoteDesktopServices;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common.Policies;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Extensions;
using CellFormat = DocumentFormat.OpenXml.Spreadsheet.CellFormat;
using Alignment = DocumentFormat.OpenXml.Spreadsheet.Alignment;
using HorizontalAlignmentValues = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues;
using VerticalAlignmentValues = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Callers gather data first (QmthReportGenerate or GetAccountsWithoutCompliantLicenses) and
    /// then pass that result to the matching Get...ExcelData method.
    /// </summary>
    public class QmthProgramReport : IQmthProgramReport
    {
        /// <summary>
        /// Created once per instance. Each export method swaps in new sheet data through
        /// SetReportData before calling Generate, so the last call decides what the generator
        /// holds.
        /// </summary>
        private readonly ExcelReportGenerator _excelReportGenerator;
        /// <summary>
        /// Each dependency is wrapped in Lazy, so a service is only resolved when a method first
        /// uses it.
        /// </summary>
        private readonly Lazy<TalleRex.EnterpriseServer.Code.HostedSolution.Managers.IReportsManager> _reportsManager;
        /// <summary>
        /// The style indexes returned by AddCellFormat in the constructor are passed to AddCell to
        /// pick a cell's look.
        /// </summary>
        private readonly UInt32Value _styleIndexBigTitle;
        private readonly UInt32Value _styleIndexMiddleTitle;
        private readonly UInt32Value _styleIndexSmallTitle;
        private readonly UInt32Value _styleIndexBorderedCell;
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IRemoteDesktopServicesController> _remoteDesktopServicesController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<TalleRex.CoreEnterpriseServer.IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IOffice365LicensesController> _office365LicensesController;
        /// <summary>
        /// Filled by GenerateAdditionalReportSheetData and read by GetServiceLevel. It stays null
        /// until the additional report has been built.
        /// </summary>
        private ServiceLevel[] _serviceLevels;
        /// <summary>
        /// Maps an RDS collection id to its installed application names. A collection whose fetch
        /// failed gets no entry, so a later user in the same collection triggers another attempt.
        /// </summary>
        private readonly Dictionary<int, List<string>> _rdsCollectinsApps = new Dictionary<int, List<string>>();

        /// <summary>
        /// Only stores the lazy services and registers the styles; no service is called here.
        /// </summary>
        public QmthProgramReport(Lazy<SecurityContext> securityContext, Lazy<IOrganizationController> organizationController, Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<TalleRex.EnterpriseServer.Code.HostedSolution.Managers.IReportsManager> reportsManager, Lazy<IRemoteDesktopServicesController> remoteDesktopServicesController, Lazy<IPackageController> packageController, Lazy<TalleRex.CoreEnterpriseServer.IUserController> usersController, Lazy<ITaskManager> taskManager, Lazy<IOffice365LicensesController> office365LicensesController)
        {
            _office365LicensesController = office365LicensesController;
            _securityContext = securityContext;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _reportsManager = reportsManager;
            _remoteDesktopServicesController = remoteDesktopServicesController;
            _packageController = packageController;
            _userController = usersController;
            _taskManager = taskManager;

            // The formats are added before any sheet is built, so the stored indexes are valid for
            // every later Generate on this generator.
            _excelReportGenerator = new ExcelReportGenerator();
            _styleIndexBigTitle = _excelReportGenerator.AddCellFormat(new CellFormat
            {
                FontId = 5,
                FillId = 2,
                BorderId = 1,
                Alignment = new Alignment()
                {
                    Horizontal = HorizontalAlignmentValues.Center
                },
                ApplyAlignment = BooleanValue.FromBoolean(true),
                ApplyBorder = BooleanValue.FromBoolean(true),
                ApplyFont = BooleanValue.FromBoolean(true),
                ApplyFill = BooleanValue.FromBoolean(true)
            });

            _styleIndexMiddleTitle = _excelReportGenerator.AddCellFormat(new CellFormat
            {
                FontId = 6,
                FillId = 2,
                BorderId = 1,
                Alignment = new Alignment()
                {
                    Horizontal = HorizontalAlignmentValues.Center
                },
                ApplyAlignment = BooleanValue.FromBoolean(true),
                ApplyBorder = BooleanValue.FromBoolean(true),
                ApplyFont = BooleanValue.FromBoolean(true),
                ApplyFill = BooleanValue.FromBoolean(true)
            });

            // Left/top alignment with wrapping lets the long column headings break over several
            // lines inside width-20 columns.
            _styleIndexSmallTitle = _excelReportGenerator.AddCellFormat(new CellFormat
            {
                FontId = 7,
                FillId = 2,
                BorderId = 1,
                Alignment = new Alignment()
                {
                    Horizontal = HorizontalAlignmentValues.Left,
                    Vertical = VerticalAlignmentValues.Top,
                    WrapText = BooleanValue.FromBoolean(true)
                },
                ApplyAlignment = BooleanValue.FromBoolean(true),
                ApplyBorder = BooleanValue.FromBoolean(true),
                ApplyFont = BooleanValue.FromBoolean(true),
                ApplyFill = BooleanValue.FromBoolean(true)
            });

            // Used for single value cells such as the company name and the month.
            _styleIndexBorderedCell = _excelReportGenerator.AddCellFormat(new CellFormat
            {
                FontId = 1,
                FillId = 0,
                BorderId = 1,
                ApplyBorder = BooleanValue.FromBoolean(true),
                ApplyFont = BooleanValue.FromBoolean(true),
                ApplyFill = BooleanValue.FromBoolean(true),
                Alignment = new Alignment()
                {
                    Horizontal = HorizontalAlignmentValues.Center,
                    Vertical = VerticalAlignmentValues.Center
                }
            });
        }

        /// <summary>
        /// Holds one tenant's counters. Each counter goes up once per matching license rather than
        /// once per user, so a user with two qualifying ProPlus licenses adds 2.
        /// </summary>
        public class ReportItem
        {
            public int Office365ProPlusNumber { get; set; }
            public int VisioProForOffice365Number { get; set; }
            public int ProjectOnlineProfessionalNumber { get; set; }
        }

        /// <summary>
        /// Scans every user reachable from userId and returns counts keyed by the tenant GUID. A
        /// license is counted only if the user is both an O365 account and an RDS user, the
        /// license's offer has the relevant resource group, and one of the user's RDS apps matches
        /// the matching regex.
        /// </summary>
        public Dictionary<string, ReportItem> QmthReportGenerate(int userId, string officeAppRegex, string projectAppRegex, string visioAppRegex)
        {
            Dictionary<string, ReportItem> result = new Dictionary<string, ReportItem>();
            Dictionary<int, OrganizationO365Settings> orgsSettings = new Dictionary<int, OrganizationO365Settings>();
                        
            int rdsUsersNumber = 0;
            int rdsUsersNumberWithO365 = 0;
            // Clearing makes this run fetch fresh app lists. GetAccountsWithoutCompliantLicenses
            // does not clear, so it reuses whatever this method cached last.
            _rdsCollectinsApps.Clear();

            _reportsManager.Value.ProcessUsersOfAllOrganizations(userId, user =>
            {
                // Counts every RDS user, including those without an O365 account; the total is
                // only logged.
                if (user.IsRDSUser)
                    rdsUsersNumber++;
                if (user.IsO365Account && user.IsRDSUser)
                {
                    // The app list is fetched before the tenant check, so it is loaded even for
                    // users whose organization turns out to have no tenant id.
                    List<string> userApps = GetUserRdsAvailableApps(user);
                    rdsUsersNumberWithO365++;
                    // Settings are cached per organization ItemId, including a null result, so
                    // each organization's settings are fetched at most once per run.
                    if (!orgsSettings.ContainsKey(user.ItemId))
                    {
                        OrganizationO365Settings settings =
                            _organizationController.Value.GetOrganizationO365Settings(user.ItemId);
                        orgsSettings[user.ItemId] = settings;
                    }
                    OrganizationO365Settings organizationSettings = orgsSettings[user.ItemId];

                    // Null settings or a null TenantId skip the user. Format "D" gives the
                    // 36-character hyphenated GUID form, which becomes the result key and later
                    // the Tenant ID cell text.
                    var tenantId = organizationSettings?.TenantId?.ToString("D");
                    if (tenantId != null)
                    {
                        TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense[] licenses = _office365LicensesController.Value.GetLocalO365UserLicenses(user.ItemId, user.AccountId);
                        // Every license is checked on its own. Three separate ifs below mean one
                        // offer carrying several resource groups can raise several counters for
                        // the same license.
                        foreach (O365UserLicense license in licenses)
                        {
                            O365Offer offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId);
                            // Unknown offers, or offers without resource groups, add nothing.
                            if (offer?.ResourceGroups != null)
                            {
                                if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.Office365ProPlus.ToString())))
                                {
                                    // Regex.IsMatch searches anywhere in the app name unless the
                                    // pattern anchors itself. A null pattern makes the library
                                    // throw ArgumentNullException.
                                    if (userApps.Any(a => Regex.IsMatch(a, officeAppRegex)))
                                    {
                                        // Tenant entries are created only when a counter is about
                                        // to rise, so tenants with no matched license never appear
                                        // in the result.
                                        if (!result.ContainsKey(tenantId))
                                            result[tenantId] = new ReportItem();

                                        result[tenantId].Office365ProPlusNumber++;
                                    }
                                }
                                if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.VisioClientSubscription.ToString())))
                                {
                                    if (userApps.Any(a => Regex.IsMatch(a, visioAppRegex)))
                                    {
                                        if (!result.ContainsKey(tenantId))
                                            result[tenantId] = new ReportItem();

                                        result[tenantId].VisioProForOffice365Number++;
                                    }
                                }
                                if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.ProjectClientSubscription.ToString())))
                                {
                                    if (userApps.Any(a => Regex.IsMatch(a, projectAppRegex)))
                                    {
                                        if (!result.ContainsKey(tenantId))
                                            result[tenantId] = new ReportItem();

                                        result[tenantId].ProjectOnlineProfessionalNumber++;
                                    }
                                }
                            }
                        }
                    }
                }
            });

            // Both totals go to the task log only; the caller receives just the per-tenant
            // dictionary.
            _taskManager.Value.Write($"Total number of RDS Users = {rdsUsersNumber}");
            _taskManager.Value.Write($"Total number of RDS Users with O365 = {rdsUsersNumberWithO365}");
            return result;
        }

        /// <summary>
        /// Returns the distinct application names from every RDS collection of the user's
        /// organization whose member list contains the user's UPN, compared case-insensitively. Any
        /// exception is logged and whatever was gathered before it is returned, so callers may get
        /// a partial or empty list instead of an error.
        /// </summary>
        private List<string> GetUserRdsAvailableApps(OrganizationUser user)
        {
            List<string> result = new List<string>();
            try
            {
                var collections = _remoteDesktopServicesController.Value.GetOrganizationRdsCollections(user.ItemId);
                foreach (RdsCollection collection in collections)
                {
                    // Membership is re-queried for each collection on every call; only the
                    // application lists are cached.
                    if (_remoteDesktopServicesController.Value.GetRdsCollectionUsers(collection.Id).Any(u => u.UserPrincipalName.EqualsCI(user.UserPrincipalName)))
                    {
                        if (!_rdsCollectinsApps.ContainsKey(collection.Id))
                        {
                            try
                            {
                                // Apps are fetched with the first member's ItemId and then reused
                                // for every later user of that collection.
                                _rdsCollectinsApps[collection.Id] = _remoteDesktopServicesController.Value.GetRemoteInstalledApplications(user.ItemId,
                                    collection.Name, collection.Id);
                            }
                            catch(Exception ex)
                            {
                                // The error is logged with the collection and user, and no cache
                                // entry is stored, so scanning continues with the next collection.
                                _taskManager.Value.WriteError(ex, $"'{collection.Name}' '{user.UserPrincipalName}'");
                            }
                        }
                        // TryGetValue also covers the case where the fetch above failed and left
                        // no entry.
                        if (_rdsCollectinsApps.TryGetValue(collection.Id, out List<string> apps))
                            result.AddRange(apps);
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex, $"'{user.UserPrincipalName}'");
            }
            // Distinct removes names published in more than one of the user's collections.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Returns O365 RDS users who can reach an app matching officeAppRegex but none of whose
        /// license offers has the Office365ProPlus group. Through accountsLicenses it also returns
        /// each such user's licenses, keyed by AccountId, for the additional report.
        /// </summary>
        public List<OrganizationUser> GetAccountsWithoutCompliantLicenses(int userId, out Dictionary<int, O365UserLicense[]> accountsLicenses, string officeAppRegex)
        {
            List<OrganizationUser> accountsWithoutCompliantLicensesLocal = new List<OrganizationUser>();
            Dictionary<int, O365UserLicense[]> accountsLicensesLocal = new Dictionary<int, O365UserLicense[]>();
            Dictionary<int, OrganizationO365Settings> orgsSettings = new Dictionary<int, OrganizationO365Settings>();

            _reportsManager.Value.ProcessUsersOfAllOrganizations(userId, user =>
            {
                if (user.IsO365Account && user.IsRDSUser)
                {
                    List<string> userApps = GetUserRdsAvailableApps(user);
                    // All is true for an empty list, so users with no RDS apps (including lookups
                    // that failed) are skipped before any settings or license calls.
                    if (userApps.All(a => !Regex.IsMatch(a, officeAppRegex)))
                        return;

                    if (!orgsSettings.ContainsKey(user.ItemId))
                    {
                        OrganizationO365Settings settings =
                            _organizationController.Value.GetOrganizationO365Settings(user.ItemId);
                        orgsSettings[user.ItemId] = settings;
                    }
                    OrganizationO365Settings organizationSettings = orgsSettings[user.ItemId];

                    var tenantId = organizationSettings?.TenantId?.ToString("D");
                    // Users in organizations without a tenant id are never reported, whatever
                    // their licenses.
                    if (tenantId != null)
                    {
                        TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense[] licenses = _office365LicensesController.Value.GetLocalO365UserLicenses(user.ItemId, user.AccountId);
                        bool hasCompliantLicense = false;
                        // The flag only ever turns true, so one ProPlus offer among many licenses
                        // makes the user compliant.
                        foreach (O365UserLicense license in licenses)
                        {
                            O365Offer offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId);
                            if (offer?.ResourceGroups != null)
                            {
                                if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.Office365ProPlus.ToString())))
                                {
                                    hasCompliantLicense = true;
                                }
                            }

                        }

                        // A user with an empty license array counts as non-compliant and is stored
                        // with that empty array.
                        if(!hasCompliantLicense)
                        {
                            accountsWithoutCompliantLicensesLocal.Add(user);
                            accountsLicensesLocal[user.AccountId] = licenses;
                        }
                    }
                }
            });

            // Locals are used because a lambda cannot assign an out parameter; they are copied out
            // after the scan finishes.
            accountsLicenses = accountsLicensesLocal;
            return accountsWithoutCompliantLicensesLocal;
        }

        /// <summary>
        /// Builds the single-sheet monthly form from QmthReportGenerate's result and returns the
        /// workbook bytes. This replaces any data previously set on the shared generator.
        /// </summary>
        public byte[] GetQmthReportExcelData(Dictionary<string, ReportItem> reportData)
        {
            _excelReportGenerator.SetReportData(GenerateReportData(reportData));
            return _excelReportGenerator.Generate().ToArray();
        }

        private IEnumerable<ExcelSheetReportData> GenerateReportData(Dictionary<string, ReportItem> reportData)
        {
            var result = new List<ExcelSheetReportData>();
            string name = "QmthProgramMothlyReport";

            // In the shown code the column list is never null, so the sheet is always added.
            var columns = GenerateReportSheetData(reportData, out List<string> mergeFields);
            if (columns != null)
            {
                result.Add(new ExcelSheetReportData()
                {
                    Name = name,
                    Columns = columns,
                    MergeFields = mergeFields
                });
            }

            return result;
        }

        /// <summary>
        /// Lays out nine columns top to bottom. The merge ranges and row = 7 put the title on sheet
        /// row 2, the company/month line on row 4, the headings on row 6 and tenant rows from row 7
        /// on. The variables columnI and columnJ fill sheet letters H and I, because there is no
        /// columnH variable.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GenerateReportSheetData(Dictionary<string, ReportItem> reportData, out List<string> mergeFields)
        {
            // The company name comes from the branding policy of the current effective user, not
            // from the reported organizations.
            BrandingPolicyParameters policy = new BrandingPolicyParameters(_securityContext.Value.User.EffectiveUserId, _userController.Value);

            // For example, "B2:I2" spans the title over every column after A, and "G4:H4" joins
            // the Month label with the cell to its right.
            mergeFields = new List<string>{
                    "B2:I2",
                    "B4:C4",
                    "D4:E4",
                    "G4:H4",
                    "E6:F6",
                    "G6:H6"
            };

            var columnA = new ExcelSheetColumn { Name = "", Width = 5 };
            var columnB = new ExcelSheetColumn { Name = "", Width = 50 };
            var columnC = new ExcelSheetColumn { Name = "", Width = 20 };
            var columnD = new ExcelSheetColumn { Name = "", Width = 20 };
            var columnE = new ExcelSheetColumn { Name = "", Width = 20 };
            // The width-5 columns F and G only gain usable width through the E:F and G:H merges.
            var columnF = new ExcelSheetColumn { Name = "", Width = 5 };
            var columnG = new ExcelSheetColumn { Name = "", Width = 5 };
            var columnI = new ExcelSheetColumn { Name = "", Width = 20 };
            var columnJ = new ExcelSheetColumn { Name = "", Width = 20 };

            columnA.AddCell(string.Empty);
            columnB.AddCell("QMTH Program Monthly Reporting Form", _styleIndexBigTitle);
            // The blank cells carry the title style too, so the whole merged B2:I2 range shows the
            // same fill and border.
            columnC.AddCell(" ", _styleIndexBigTitle);
            columnD.AddCell(" ", _styleIndexBigTitle);
            columnE.AddCell(" ", _styleIndexBigTitle);
            columnF.AddCell(" ", _styleIndexBigTitle);
            columnG.AddCell(" ", _styleIndexBigTitle);
            columnI.AddCell(" ", _styleIndexBigTitle);
            columnJ.AddCell(" ", _styleIndexBigTitle);

            AddEmptyRow(columnA, columnB, columnC, columnD, columnE, columnF, columnG, columnI, columnJ);

            columnA.AddCell(string.Empty);
            columnB.AddCell("Company Name:", _styleIndexMiddleTitle);
            columnC.AddCell(" ", _styleIndexMiddleTitle);
            columnD.AddCell(policy.CompanyName, _styleIndexBorderedCell);
            columnE.AddCell(" ", _styleIndexBorderedCell);
            columnF.AddCell(string.Empty);
            columnG.AddCell("Month:", _styleIndexMiddleTitle);
            columnI.AddCell(" ", _styleIndexMiddleTitle);
            // Written as a three-letter month and four-digit year, from the server's local date
            // and current culture.
            columnJ.AddCell(DateTime.Today.ToString("MMM yyyy"), _styleIndexBorderedCell);

            AddEmptyRow(columnA, columnB, columnC, columnD, columnE, columnF, columnG, columnI, columnJ);

            columnA.AddCell(string.Empty);
            columnB.AddCell("Tenant ID:", _styleIndexSmallTitle);
            columnC.AddCell("Office 365 ProPlus", _styleIndexSmallTitle);
            columnD.AddCell("Visio Pro for Office 365", _styleIndexSmallTitle);
            columnE.AddCell("Project Online Professional", _styleIndexSmallTitle);
            columnF.AddCell(" ", _styleIndexSmallTitle);
            columnG.AddCell("Windows Virtualization Hosting for CSP Customer", _styleIndexSmallTitle);
            columnI.AddCell(" ", _styleIndexSmallTitle);
            columnJ.AddCell("Windows Multitenant Hosting for VL Customers", _styleIndexSmallTitle);

            // Tracks each tenant row's sheet number so its merge ranges match; the first tenant
            // gets "E7:F7" and "G7:H7", the second "E8:F8" and "G8:H8".
            int row = 7;
            foreach (KeyValuePair<string, ReportItem> item in reportData)
            {
                columnA.AddCell(string.Empty);
                columnB.AddCell(item.Key);
                // Zero counts are written as blank cells. For example, a tenant with 3 ProPlus and
                // 0 Visio shows "3" and an empty Visio cell.
                columnC.AddCell(item.Value.Office365ProPlusNumber == 0 ? "" : item.Value.Office365ProPlusNumber.ToString());
                columnD.AddCell(item.Value.VisioProForOffice365Number == 0 ? "" : item.Value.VisioProForOffice365Number.ToString());
                columnE.AddCell(item.Value.ProjectOnlineProfessionalNumber == 0 ? "" : item.Value.ProjectOnlineProfessionalNumber.ToString());
                columnF.AddCell(string.Empty);
                // The two Windows hosting columns are always written empty in each tenant row.
                columnG.AddCell(string.Empty);
                columnI.AddCell(string.Empty);
                columnJ.AddCell(string.Empty);
                mergeFields.Add($"E{row}:F{row}");
                mergeFields.Add($"G{row}:H{row}");
                row++;
            }

            return new List<ExcelSheetColumn>
            {
                columnA, 
                columnB, 
                columnC, 
                columnD, 
                columnE, 
                columnF, 
                columnG, 
                columnI, 
                columnJ
            };
        }

        /// <summary>
        /// Renders the list from GetAccountsWithoutCompliantLicenses together with its license map
        /// into a one-sheet workbook, replacing any data set by an earlier export.
        /// </summary>
        public byte[] GetAdditionalReportExcelData(List<OrganizationUser> accountsWithoutCompliantLicenses,
            Dictionary<int, O365UserLicense[]> accountsLicenses)
        {
            _excelReportGenerator.SetReportData(GenerateAdditionalReportData(accountsWithoutCompliantLicenses, accountsLicenses));
            return _excelReportGenerator.Generate().ToArray();
        }

        private IEnumerable<ExcelSheetReportData> GenerateAdditionalReportData(List<OrganizationUser> accountsWithoutCompliantLicenses,
            Dictionary<int, O365UserLicense[]> accountsLicenses)
        {
            var result = new List<ExcelSheetReportData>();
            // Unlike the monthly form, this sheet passes no merge ranges, so every cell stays
            // separate.
            string name = "Report";

            var columns = GenerateAdditionalReportSheetData(accountsWithoutCompliantLicenses, accountsLicenses);
            if (columns != null)
            {
                result.Add(new ExcelSheetReportData()
                {
                    Name = name,
                    Columns = columns
                });
            }

            return result;
        }

        private IEnumerable<ExcelSheetColumn> GenerateAdditionalReportSheetData(List<OrganizationUser> accountsWithoutCompliantLicenses,
            Dictionary<int, O365UserLicense[]> accountsLicenses)
        {
            // Reloaded on every build, so GetServiceLevel below sees the current levels.
            _serviceLevels = _organizationController.Value.GetSupportServiceLevels();

            // These column names act as the headings; each account then adds one cell to every
            // column, keeping the rows aligned.
            var columnA = new ExcelSheetColumn { Name = "Customer", Width = 20 };
            var columnB = new ExcelSheetColumn { Name = "Organization", Width = 20 };
            var columnC = new ExcelSheetColumn { Name = "DisplayName", Width = 20 };
            var columnD = new ExcelSheetColumn { Name = "Email", Width = 50 };
            var columnE = new ExcelSheetColumn { Name = "Licenses", Width = 50 };
            var columnF = new ExcelSheetColumn { Name = "ServiceLevel", Width = 20 };
            var columnG = new ExcelSheetColumn { Name = "Location", Width = 20 };

            Dictionary<int, UserInfo> owners = new Dictionary<int, UserInfo>();
            Dictionary<int, Organization> organizations = new Dictionary<int, Organization>();
            // Organizations and package owners are cached per ItemId, so each organization costs
            // at most one lookup of each kind.
            foreach (OrganizationUser account in accountsWithoutCompliantLicenses)
            {
                if (!organizations.ContainsKey(account.ItemId))
                {
                    Organization organization = _organizationController.Value.GetOrganization(account.ItemId);
                    organizations[account.ItemId] = organization;
                    if (!owners.ContainsKey(account.ItemId))
                    {
                        UserInfo owner = _packageController.Value.GetPackageOwner(organization.PackageId);
                        owners[account.ItemId] = owner;
                    }
                }
                columnA.AddCell(owners[account.ItemId].CompanyName);
                columnB.AddCell(organizations[account.ItemId].Name);
                columnC.AddCell(account.DisplayName);
                columnD.AddCell(account.PrimaryEmailAddress);
                // Every account needs an AccountId entry in accountsLicenses, otherwise the
                // indexer throws. Names are joined with ";" and the final one trimmed, e.g.
                // licenses A and B give "A;B;" and then "A;B"; an empty array gives "".
                columnE.AddCell(accountsLicenses[account.AccountId].Aggregate("", (s, license) => s + license.Name + ";").TrimEnd(';'));
                // An unknown LevelId falls back to an empty level name.
                columnF.AddCell(GetServiceLevel(account.LevelId).LevelName);
                columnG.AddCell(account.OrganizationLocationName);
            }

            return new List<ExcelSheetColumn>
            {
                columnA, 
                columnB, 
                columnC, 
                columnD, 
                columnE, 
                columnF, 
                columnG
            };
        }

        /// <summary>
        /// Returns the first service level whose LevelId matches, or a placeholder with empty name
        /// and description. _serviceLevels must already be loaded, which
        /// GenerateAdditionalReportSheetData does first.
        /// </summary>
        protected ServiceLevel GetServiceLevel(int levelId)
        {
            return _serviceLevels.Where(x => x.LevelId == levelId).DefaultIfEmpty(new ServiceLevel
            {
                LevelName = "",
                LevelDescription = ""
            }).FirstOrDefault();
        }

        /// <summary>
        /// Adds one empty cell to each of the nine columns, so all columns stay the same length and
        /// the next row lines up. Callers pass columnI and columnJ into the parameters named
        /// columnH and columnI.
        /// </summary>
        private void AddEmptyRow(ExcelSheetColumn columnA, ExcelSheetColumn columnB, ExcelSheetColumn columnC, ExcelSheetColumn columnD, ExcelSheetColumn columnE, ExcelSheetColumn columnF, ExcelSheetColumn columnG, ExcelSheetColumn columnH, ExcelSheetColumn columnI)
        {
            columnA.AddCell(string.Empty);
            columnB.AddCell(string.Empty);
            columnC.AddCell(string.Empty);
            columnD.AddCell(string.Empty);
            columnE.AddCell(string.Empty);
            columnF.AddCell(string.Empty);
            columnG.AddCell(string.Empty);
            columnH.AddCell(string.Empty);
            columnI.AddCell(string.Empty);
        }

    }
}
