/*
 * Builds two Excel reports from the users of all organizations reachable from a given user id. The
 * first counts, per Office 365 tenant, the RDS users whose licenses include particular resource
 * groups and who can reach matching remote applications. The second lists users who can reach
 * Office applications but hold no license with the ProPlus group. QmthReportGenerate and
 * GetAccountsWithoutCompliantLicenses collect the data. GetQmthReportExcelData and
 * GetAdditionalReportExcelData lay it out as column lists and pass them to the one
 * ExcelReportGenerator the instance owns. The instance also keeps a per-collection application
 * cache and the loaded service levels between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.Policies;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.RemoteDesktopServices;
using O365ResourceGroups = TalleRex.EnterpriseServer.Base.o365.O365ResourceGroups;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Calls on one instance share the application cache, the service levels and the Excel
    /// generator.
    /// </summary>
    public class QmthProgramReport
    {
        /// <summary>
        /// Created once and reused by both exports. Each export replaces its data through
        /// SetReportData before calling Generate, so the last call decides what the output
        /// contains.
        /// </summary>
        private readonly ExcelReportGenerator _excelReportGenerator;
        /// <summary>
        /// Style indexes returned by AddCellFormat in the constructor. Cells in
        /// GenerateReportSheetData refer to these formats through them.
        /// </summary>
        private readonly UInt32Value _styleIndexBigTitle;
        private readonly UInt32Value _styleIndexMiddleTitle;
        private readonly UInt32Value _styleIndexSmallTitle;
        private readonly UInt32Value _styleIndexBorderedCell;

        /// <summary>
        /// Set only in GenerateAdditionalReportSheetData and read by GetServiceLevel. It stays null
        /// until that method has run.
        /// </summary>
        private ServiceLevel[] _serviceLevels;

        /// <summary>
        /// Maps an RDS collection id to the application names installed for it, so each collection
        /// is queried once per run. Only QmthReportGenerate clears it. Entries added during
        /// GetAccountsWithoutCompliantLicenses stay for later calls on the same instance.
        /// </summary>
        private readonly Dictionary<int, List<string>> _rdsCollectinsApps = new Dictionary<int, List<string>>();

        public QmthProgramReport()
        {
            // The FontId, FillId and BorderId values below are indexes into the generator's
            // stylesheet, not literal fonts or colours.
            _excelReportGenerator = new ExcelReportGenerator();

            // big title
            _styleIndexBigTitle = _excelReportGenerator.AddCellFormat(
                new CellFormat
                {
                    FontId = 5,
                    FillId = 2,
                    BorderId = 1,
                    Alignment = new Alignment
                    {
                        Horizontal = HorizontalAlignmentValues.Center,
                    },
                    ApplyAlignment = true,
                    ApplyBorder = true,
                    ApplyFont = true,
                    ApplyFill = true
                });

            // middle title
            _styleIndexMiddleTitle = _excelReportGenerator.AddCellFormat(
                new CellFormat
                {
                    FontId = 6,
                    FillId = 2,
                    BorderId = 1,
                    Alignment = new Alignment
                    {
                        Horizontal = HorizontalAlignmentValues.Center,
                    },
                    ApplyAlignment = true,
                    ApplyBorder = true,
                    ApplyFont = true,
                    ApplyFill = true
                });

            // small title
            _styleIndexSmallTitle = _excelReportGenerator.AddCellFormat(
                new CellFormat
                {
                    FontId = 7,
                    FillId = 2,
                    BorderId = 1,
                    Alignment = new Alignment
                    {
                        Horizontal = HorizontalAlignmentValues.Left,
                        Vertical = VerticalAlignmentValues.Top,
                        WrapText = true,
                    },
                    ApplyAlignment = true,
                    ApplyBorder = true,
                    ApplyFont = true,
                    ApplyFill = true
                });

            // Used for value cells, such as the company name and the month, next to the
            // title-styled labels. It is centred in both directions but does not wrap text.
            _styleIndexBorderedCell = _excelReportGenerator.AddCellFormat(
                new CellFormat
                {
                    FontId = 1,
                    FillId = 0,
                    BorderId = 1,
                    ApplyBorder = true,
                    ApplyFont = true,
                    ApplyFill = true,
                    Alignment = new Alignment
                    {
                        Horizontal = HorizontalAlignmentValues.Center,
                        Vertical = VerticalAlignmentValues.Center
                    }
                });
        }

        /// <summary>
        /// Returns counts keyed by tenant id. A counter goes up by one for each license whose offer
        /// has the matching resource group, and only when at least one of the user's RDS
        /// applications matches the regex for that product. One offer can raise several counters,
        /// and two matching licenses raise the same counter twice. A tenant appears in the result
        /// only if at least one of its counters was raised. Regex.IsMatch finds a match anywhere in
        /// an application name unless the pattern is anchored.
        /// </summary>
        public Dictionary<string, ReportItem> QmthReportGenerate(
            int userId,
            string officeAppRegex,
            string projectAppRegex,
            string visioAppRegex)
        {
            var result = new Dictionary<string, ReportItem>();

            var orgsSettings = new Dictionary<int, OrganizationO365Settings>();
            // These totals are used only for the log lines written after the walk.
            var rdsUsersNumber = 0;
            var rdsUsersNumberWithO365 = 0;

            // Clearing the cache makes every report run read application lists from RDS again.
            _rdsCollectinsApps.Clear();
        
            ReportsManager.ProcessUsersOfAllOrganizations(userId, user =>
            {
                // Counted for every RDS user, whether or not the user has an Office 365 account.
                if (user.IsRDSUser) rdsUsersNumber++;
                if (user.IsO365Account && user.IsRDSUser)
                {
                    // Fetched before the tenant check, so the RDS lookup also runs for users who
                    // are skipped later because no tenant is set.
                    var userApps = GetUserRdsAvailableApps(user);
                    rdsUsersNumberWithO365++;
  
                    string tenantId;
        
                    // organization settings cached for better performance
                    if (!orgsSettings.ContainsKey(user.ItemId))
                    {
                        // A null result is also stored. ContainsKey then returns true, so an
                        // organization without settings is looked up only once.
                        var orgSettings = OrganizationController.GetOrganizationO365Settings(user.ItemId);
                        orgsSettings[user.ItemId] = orgSettings;
                    }

                    var settings = orgsSettings[user.ItemId];
                    // The "D" format gives the hyphenated 8-4-4-4-12 GUID string used as the
                    // result key. If the settings or the tenant id are null, the user's licenses
                    // are not counted, but the user is still included in rdsUsersNumberWithO365.
                    tenantId = settings?.TenantId?.ToString("D");

                    if (tenantId != null)
                    {
                        var userLicenses = Office365LicensesController.Inst.GetLocalO365UserLicenses(user.ItemId, user.AccountId);

                        foreach (var licence in userLicenses)
                        {
                            // The offer is looked up for every license, with no caching across
                            // users.
                            var offer = MicrosoftOnlineServicesController.GetO365Offer(licence.OfferId);

                            // skip if license is not found
                            if (offer?.ResourceGroups == null)
                            {
                                continue;
                            }

                            // Worked example: one license whose offer has the ProPlus and Visio
                            // groups, apps "Word" and "Visio Viewer", officeAppRegex "Word",
                            // visioAppRegex "Visio". ProPlus goes up by 1, Visio goes up by 1 and
                            // Project stays 0.
                            if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.Office365ProPlus.ToString()))) {
                                if (userApps.Any(a => Regex.IsMatch(a, officeAppRegex)))
                                {
                                    // The entry is created only when a counter is about to go up,
                                    // so tenants with no hits never get an all-zero row.
                                    if (!result.ContainsKey(tenantId))
                                    {
                                        result[tenantId] = new ReportItem();
                                    }
                                    result[tenantId].Office365ProPlusNumber += 1;
                                }
                            }

                            if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.VisioProForOffice365.ToString())))
                            {
                                if (userApps.Any(a => Regex.IsMatch(a, visioAppRegex)))
                                {
                                    if (!result.ContainsKey(tenantId))
                                    {
                                        result[tenantId] = new ReportItem();
                                    }
                                    result[tenantId].VisioProForOffice365Number += 1;
                                }
                            }

                            if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.ProjectOnlineProfessional.ToString())))
                            {
                                if (userApps.Any(a => Regex.IsMatch(a, projectAppRegex)))
                                {
                                    if(!result.ContainsKey(tenantId))
                                    {
                                        result[tenantId] = new ReportItem();
                                    }
                                    result[tenantId].ProjectOnlineProfessionalNumber += 1;
                                }
                            }
                        }
                    }
                }
            });
            // Logged through TaskManager once all users have been processed.
            TaskManager.Write(string.Format("Total number of RDS Users = {0}", rdsUsersNumber));
            TaskManager.Write(string.Format("Total number of RDS Users with O365 = {0}", rdsUsersNumberWithO365));
            return result;
        }

        /// <summary>
        /// Gathers the applications from every collection of the user's organization that lists the
        /// user, matching on UserPrincipalName with EqualsCI. If an error is thrown anywhere in the
        /// loop, it is logged and the names collected so far are returned. The list is returned
        /// without duplicates.
        /// </summary>
        private List<string> GetUserRdsAvailableApps(OrganizationUser user)
        {
            var result = new List<string>();

            try
            {
                var collections = RemoteDesktopServicesController.GetOrganizationRdsCollections(user.ItemId);

                foreach (var collection in collections)
                {
                    // Unlike the application lists, collection membership is queried for every
                    // user and is not cached.
                    var collectionUsers = RemoteDesktopServicesController.GetRdsCollectionUsers(collection.Id);
                    if (collectionUsers.Any(u => u.UserPrincipalName.EqualsCI(user.UserPrincipalName)))
                    {
                        // The cache is keyed only by collection id, so users sharing a collection
                        // reuse a single application lookup.
                        if (!_rdsCollectinsApps.ContainsKey(collection.Id))
                        {
                            try
                            {
                                _rdsCollectinsApps[collection.Id] =
                                    RemoteDesktopServicesController.GetRemoteInstalledApplications(user.ItemId, collection.Name, collection.Id);
                            }
                            catch (Exception ex)
                            {
                                // When this lookup fails, no entry is stored for the collection.
                                // The indexer below then throws KeyNotFoundException, which the
                                // outer catch logs, and the remaining collections are skipped for
                                // this user.
                                TaskManager.WriteError(ex,
                                    "'" + collection.Name + "' '" + user.UserPrincipalName + "'");
                            }
                        }
                        result.AddRange(_rdsCollectinsApps[collection.Id]);
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, "'" + user.UserPrincipalName + "'");
            }
            // Distinct removes names published by more than one of the user's collections, using
            // the default case-sensitive string comparison.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Returns users who have an Office 365 account and are RDS users, can reach at least one
        /// application matching officeAppRegex, belong to an organization with a tenant id, and
        /// have no license whose offer includes the ProPlus group. The out dictionary maps each
        /// returned user's AccountId to all of that user's local licenses.
        /// </summary>
        public List<OrganizationUser> GetAccountsWithoutCompliantLicenses(int userId, out Dictionary<int, O365UserLicense[]> accountsLicenses, string officeAppRegex)
        {
            var accountsWithoutCompliantLicensesLocal = new  List<OrganizationUser>();
            var accountsLicensesLocal = new Dictionary<int, O365UserLicense[]>();
            var orgsSettings = new Dictionary<int, OrganizationO365Settings>();
        
            ReportsManager.ProcessUsersOfAllOrganizations(userId, user =>
            {
                if (user.IsO365Account && user.IsRDSUser)
                {
                    var userApps = GetUserRdsAvailableApps(user);
                    // All on an empty list returns true, so users with no reachable applications
                    // return here as well.
                    if (userApps.All(a => !Regex.IsMatch(a, officeAppRegex))) return;
                    
                    string tenantId;

                    // organization settings cached for better performance
                    if (!orgsSettings.ContainsKey(user.ItemId))
                    {
                        var orgSettings = OrganizationController.GetOrganizationO365Settings(user.ItemId);
                        orgsSettings[user.ItemId] = orgSettings;
                    }

                    var settings = orgsSettings[user.ItemId];
                    tenantId = settings?.TenantId?.ToString("D");

                    if (tenantId != null)
                    {
                        var userLicenses = Office365LicensesController.Inst.GetLocalO365UserLicenses(user.ItemId, user.AccountId);
                        // Licenses whose offer or resource groups are missing do not clear the
                        // flag. A user with no licenses at all is therefore reported, with an
                        // empty license array.
                        var compliantLicenseNotFound = true;

                        foreach (var licence in userLicenses)
                        {
                            var offer = MicrosoftOnlineServicesController.GetO365Offer(licence.OfferId);
                            // skip if license is not found
                            if (offer?.ResourceGroups == null) continue;

                            if (offer.ResourceGroups.Any(g => g.Name.EqualsCI(O365ResourceGroups.Office365ProPlus.ToString()))) {
                                compliantLicenseNotFound = false;
                            }
                        }

                        if (compliantLicenseNotFound)
                        {
                            accountsWithoutCompliantLicensesLocal.Add(user);
                            accountsLicensesLocal[user.AccountId] = userLicenses;
                        }
                    }
                }
            });
            // The out parameter is assigned only after the walk, when both collections are
            // complete.
            accountsLicenses = accountsLicensesLocal;
            return accountsWithoutCompliantLicensesLocal;
        }

        /// <summary>
        /// Replaces the shared generator's data with the monthly sheet and returns the generated
        /// workbook as bytes.
        /// </summary>
        public byte[] GetQmthReportExcelData(Dictionary<string, ReportItem> reportData)
        {
            _excelReportGenerator.SetReportData(GenerateReportData(reportData));
            return _excelReportGenerator.Generate().ToArray();
        }

        private IEnumerable<ExcelSheetReportData> GenerateReportData(Dictionary<string, ReportItem> reportData)
        {
            var result = new List<ExcelSheetReportData>();
            var sheetName = "QmthProgramMothlyReport";

            List<string> mergeFields;

            // Fills mergeFields with the fixed header ranges and one pair of ranges per tenant
            // row.
            var queueColumns = GenerateReportSheetData(reportData, out mergeFields);
            if (queueColumns != null)
            {
                result.Add(new ExcelSheetReportData
                {
                    Name = sheetName,
                    Columns = queueColumns,
                    MergeFields = mergeFields
                });
            }
            return result;
        }

        private IEnumerable<ExcelSheetColumn> GenerateReportSheetData(Dictionary<string, ReportItem> reportData, out List<string> mergeFields)
        {
            // The company name comes from the branding policy of the current security context's
            // effective user, not from the userId passed to QmthReportGenerate.
            var brandingPolicyParameters = new BrandingPolicyParameters(SecurityContext.User.EffectiveUserId);

            mergeFields = new List<string>
            {
                "B2:I2",
                "B4:C4",
                "D4:E4",
                "G4:H4",
                "E6:F6",
                "G6:H6"
            };

            // Nine columns, A to I. The sheet is built column by column, and each AddCell call
            // adds the next row's cell.
            var columnA = new ExcelSheetColumn {Name = "", Width = 5};
            var columnB = new ExcelSheetColumn {Name = "", Width = 50};
            var columnC = new ExcelSheetColumn {Name = "", Width = 20};
            var columnD = new ExcelSheetColumn {Name = "", Width = 20};
            var columnE = new ExcelSheetColumn {Name = "", Width = 20};
            var columnF = new ExcelSheetColumn {Name = "", Width = 5};
            var columnG = new ExcelSheetColumn {Name = "", Width = 5};
            var columnH = new ExcelSheetColumn {Name = "", Width = 20};
            var columnI = new ExcelSheetColumn {Name = "", Width = 20};

            // title row
            columnA.AddCell(string.Empty);
            columnB.AddCell("QMTH Program Monthly Reporting Form", _styleIndexBigTitle);
            // Filler cells carry the title style so that every cell in the merged B2:I2 range
            // shares its fill and border.
            columnC.AddCell(" ", _styleIndexBigTitle);
            columnD.AddCell(" ", _styleIndexBigTitle);
            columnE.AddCell(" ", _styleIndexBigTitle);
            columnF.AddCell(" ", _styleIndexBigTitle);
            columnG.AddCell(" ", _styleIndexBigTitle);
            columnH.AddCell(" ", _styleIndexBigTitle);
            columnI.AddCell(" ", _styleIndexBigTitle);

            AddEmptyRow(columnA, columnB, columnC, columnD, columnE, columnF, columnG, columnH, columnI);

            // company name and month row
            columnA.AddCell(string.Empty);
            columnB.AddCell("Company Name:", _styleIndexMiddleTitle);
            columnC.AddCell(" ", _styleIndexMiddleTitle);
            columnD.AddCell(brandingPolicyParameters.CompanyName, _styleIndexBorderedCell);
            columnE.AddCell(" ", _styleIndexBorderedCell);
            columnF.AddCell(string.Empty);
            columnG.AddCell("Month:", _styleIndexMiddleTitle);
            columnH.AddCell(" ", _styleIndexMiddleTitle);
            // The abbreviated month name and four-digit year of the current date, formatted with
            // the current culture.
            columnI.AddCell(DateTime.Today.ToString("MMM yyyy"), _styleIndexBorderedCell);

            AddEmptyRow(columnA, columnB, columnC, columnD, columnE, columnF, columnG, columnH, columnI);

            // column headers row
            columnA.AddCell(string.Empty);
            columnB.AddCell("Tenant ID:", _styleIndexSmallTitle);
            columnC.AddCell("Office 365 ProPlus", _styleIndexSmallTitle);
            columnD.AddCell("Visio Pro for Office 365", _styleIndexSmallTitle);
            columnE.AddCell("Project Online Professional", _styleIndexSmallTitle);
            columnF.AddCell(" ", _styleIndexSmallTitle);
            columnG.AddCell("Windows Virtualization Hosting for CSP Customer", _styleIndexSmallTitle);
            columnH.AddCell(" ", _styleIndexSmallTitle);
            columnI.AddCell("Windows Multitenant Hosting for VL Customers", _styleIndexSmallTitle);

            // Matches the first data row below the row-6 headers. Each tenant row gets its own E:F
            // and G:H merges.
            var rowNumber = 7;

            foreach (var item in reportData)
            {
                columnA.AddCell(string.Empty);
                columnB.AddCell(item.Key);
                // A zero count is written as a blank cell rather than "0".
                columnC.AddCell(item.Value.Office365ProPlusNumber == 0 ? "" : item.Value.Office365ProPlusNumber.ToString());
                columnD.AddCell(item.Value.VisioProForOffice365Number == 0 ? "" : item.Value.VisioProForOffice365Number.ToString());
                columnE.AddCell(item.Value.ProjectOnlineProfessionalNumber == 0 ? "" : item.Value.ProjectOnlineProfessionalNumber.ToString());
                columnF.AddCell(string.Empty);
                // The two Windows hosting columns are left empty for every tenant.
                columnG.AddCell(string.Empty);
                columnH.AddCell(string.Empty);
                columnI.AddCell(string.Empty);
                mergeFields.Add($"E{rowNumber}:F{rowNumber}");
                mergeFields.Add($"G{rowNumber}:H{rowNumber}");
                rowNumber++;
            }
            
            return new List<ExcelSheetColumn> { columnA, columnB, columnC, columnD, columnE, columnF, columnG, columnH, columnI };
        }      

        /// <summary>
        /// Uses the same generator as GetQmthReportExcelData, so this call replaces any monthly
        /// report data set before it.
        /// </summary>
        public byte[] GetAdditionalReportExcelData(
            List<OrganizationUser> accountsWithoutCompliantLicenses,
            Dictionary<int, O365UserLicense[]> accountsLicenses
            )
        {
            _excelReportGenerator.SetReportData(GenerateAdditionalReportData(accountsWithoutCompliantLicenses, accountsLicenses));
            return _excelReportGenerator.Generate().ToArray();
        }

        private IEnumerable<ExcelSheetReportData> GenerateAdditionalReportData(List<OrganizationUser> accountsWithoutCompliantLicenses,
            Dictionary<int, O365UserLicense[]> accountsLicenses)
        {
            var result = new List<ExcelSheetReportData>();
            var sheetName = "Report";

            var queueColumns = GenerateAdditionalReportSheetData(accountsWithoutCompliantLicenses, accountsLicenses);
            if (queueColumns != null)
            {
                result.Add(new ExcelSheetReportData
                {
                    Name = sheetName,
                    Columns = queueColumns
                });
            }
            return result;
        }

        private IEnumerable<ExcelSheetColumn> GenerateAdditionalReportSheetData(
            List<OrganizationUser> accountsWithoutCompliantLicenses,
            Dictionary<int, O365UserLicense[]> accountsLicenses)
        {
            // Service levels are reloaded on each call. GetServiceLevel below depends on this
            // assignment.
            _serviceLevels = OrganizationController.GetSupportServiceLevels();

            var columnCus = new ExcelSheetColumn { Name = "Customer", Width = 20 };
            var columnName = new ExcelSheetColumn { Name = "Organization", Width = 20 };
            var columnDisplayName = new ExcelSheetColumn { Name = "DisplayName", Width = 20 };
            var columnEmail = new ExcelSheetColumn { Name = "Email", Width = 50 };
            var columnLic = new ExcelSheetColumn { Name = "Licenses", Width = 50 };
            var columnService = new ExcelSheetColumn { Name = "ServiceLevel", Width = 20 };
            var columnLocation = new ExcelSheetColumn { Name = "Location", Width = 20 };

            var userInfos = new Dictionary<int, UserInfo>();
            var orgsInfos = new Dictionary<int, Organization>();

            // Rows follow the order of the input list. Organization and owner lookups are cached
            // by ItemId.
            foreach (var user in accountsWithoutCompliantLicenses)
            {
                if (!orgsInfos.ContainsKey(user.ItemId))
                {
                    var organization = OrganizationController.GetOrganization(user.ItemId);
                    orgsInfos[user.ItemId] = organization;
                    // Both dictionaries are keyed by ItemId, so the owner is fetched only on the
                    // first visit to an organization, together with the organization itself.
                    if (!userInfos.ContainsKey(user.ItemId))
                    {
                        // The owner of the package that contains the organization. Its CompanyName
                        // fills the Customer column.
                        var ownerUser = PackageController.GetPackageOwner(organization.PackageId);
                        userInfos[user.ItemId] = ownerUser;
                    }
                }

                columnCus.AddCell(userInfos[user.ItemId].CompanyName);
                columnName.AddCell(orgsInfos[user.ItemId].Name);
                columnDisplayName.AddCell(user.DisplayName);
                columnEmail.AddCell(user.PrimaryEmailAddress);
                // Joins the license names with semicolons and then trims trailing semicolons. For
                // example, names A and B become "A;B;" and then "A;B", and an empty array gives
                // "". A user missing from accountsLicenses throws KeyNotFoundException.
                columnLic.AddCell(accountsLicenses[user.AccountId].Aggregate("", (s, license) => s + license.Name + ";").TrimEnd(';'));
                columnService.AddCell(GetServiceLevel(user.LevelId).LevelName);
                columnLocation.AddCell(user.OrganizationLocationName);
            }

            return new List<ExcelSheetColumn> { columnCus, columnName, columnDisplayName, columnEmail, columnLic, columnService, columnLocation };
        }

        /// <summary>
        /// Returns the first level with a matching id. Otherwise it returns a placeholder with
        /// empty name and description, so callers can read LevelName without a null check.
        /// _serviceLevels must already be loaded.
        /// </summary>
        protected ServiceLevel GetServiceLevel(int levelId)
        {
            return _serviceLevels.Where(x => x.LevelId == levelId).DefaultIfEmpty(new ServiceLevel { LevelName = "", LevelDescription = "" }).FirstOrDefault();
        }

        /// <summary>
        /// Adds one empty cell to each of the nine columns, which keeps every column the same
        /// height so that rows stay aligned.
        /// </summary>
        private void AddEmptyRow(
            ExcelSheetColumn columnA,
            ExcelSheetColumn columnB,
            ExcelSheetColumn columnC,
            ExcelSheetColumn columnD,
            ExcelSheetColumn columnE,
            ExcelSheetColumn columnF,
            ExcelSheetColumn columnG,
            ExcelSheetColumn columnH,
            ExcelSheetColumn columnI)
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

        /// <summary>
        /// Per-tenant counters filled by QmthReportGenerate. A value of zero is shown as a blank
        /// cell in the sheet.
        /// </summary>
        public class ReportItem
        {
            public int Office365ProPlusNumber { get; set; }
            public int VisioProForOffice365Number { get; set; }
            public int ProjectOnlineProfessionalNumber { get; set; }
        }
    }
}
