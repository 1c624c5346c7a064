/*
 * Builds a quota report for every customer returned for an actor and turns it into an Excel
 * workbook. ReportGenerate walks each customer's packages, reads each package's quota groups and
 * quota values, and attaches prerequisite offer chains to Office 365 quotas. It then adds Office
 * 365 license statistics from each organization in the package to the matching quota, or appends a
 * new row when none matches. GetReportExcelData passes those items through GenerateReportData and
 * GenerateExcelReportData, which lay out parallel column lists, one entry per spreadsheet row, and
 * mark discrepancies in red.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.Users
{
    public class CustomersQuotasReport : ICustomersQuotasReport
    {
        #region Consts

        /// <summary>
        /// Group id given to quota rows created for unmatched license statistics, and used to look
        /// up their group name in the package's group table.
        /// </summary>
        private const int MosGroupId = 50;

        #endregion

        #region Constructor

        public CustomersQuotasReport(Defer<IUserController> userController, Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController, Defer<IOffice365LicensesController> office365LicensesController, IDataProvider dataProvider, ITaskManager taskManager,
            SecurityContext securityContext)
        {
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _userController = userController;
            _packageController = packageController;
            _organizationController = organizationController;
            _office365LicensesController = office365LicensesController;
            _securityContext = securityContext;
        }

        #endregion

        #region Fields

        private readonly IDataProvider _dataProvider;
        private readonly Defer<IOffice365LicensesController> _office365LicensesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IUserController> _userController;
        private readonly ITaskManager _taskManager;
        private readonly SecurityContext _securityContext;

        #endregion
        
        #region Interface members

        public List<CustomersQuotasReportItem> ReportGenerate()
        {
            // Runs the report with the current security context user as the actor.
            return ReportGenerate(_securityContext.User.UserId);
        }

        /// <summary>
        /// Returns one item per customer and package pair, with that package's non-zero quotas plus
        /// Office 365 license figures gathered from its organizations.
        /// </summary>
        public List<CustomersQuotasReportItem> ReportGenerate(int actorId)
        {
            List<CustomersQuotasReportItem> customersQuotasReportItems = new List<CustomersQuotasReportItem>();
            // Each user returned here is treated as a customer, and a customer with no packages
            // adds nothing to the result.
            List<UserInfo> customers = _userController.Value.GetUsers(actorId, true, false, false);
            foreach (UserInfo customer in customers)
            {
                // Every package yields exactly one report item, even when it has no quotas or
                // organizations.
                List<PackageInfo> packages = _packageController.Value.GetPackages(customer.UserId);
                foreach (PackageInfo pack in packages)
                {
                    CustomersQuotasReportItem customersQuotasReportItem =
                        new CustomersQuotasReportItem {Customer = customer, Package = pack};

                    // The dataset is read positionally: table 0 must hold the quota groups and
                    // table 1 the quota values.
                    DataSet dsQuotas = _packageController.Value.GetPackageQuotas(pack.PackageId);

                    // ToDictionary throws if two rows share a GroupID, so the group table must
                    // list each group once.
                    var quotasGroups =
                        (from DataRow d in dsQuotas.Tables[0].Rows
                            select new {GroupId = Convert.ToInt32(d["GroupID"]), GroupName = d["GroupName"].ToString()})
                        .ToDictionary(arg => arg.GroupId);

                    // Convert.ToInt32 throws on a DBNull cell, so every numeric column must be
                    // filled for every quota row.
                    List<QuotaValueInfo> quotaValuesInfo = (from DataRow pq in dsQuotas.Tables[1].Rows
                        select
                            new QuotaValueInfo
                            {
                                GroupId = Convert.ToInt32(pq["GroupId"]),
                                QuotaName = pq["QuotaName"].ToString(),
                                QuotaDescription = pq["QuotaDescription"].ToString(),
                                QuotaId = Convert.ToInt32(pq["QuotaID"]),
                                QuotaTypeId = Convert.ToInt32(pq["QuotaTypeID"]),
                                QuotaAllocatedValue = Convert.ToInt32(pq["QuotaValue"]),
                                QuotaUsedValue = Convert.ToInt32(pq["QuotaUsedValue"])
                            }).ToList();

                    // Quotas allocated 0 are dropped, while -1 (shown as unlimited in the sheet)
                    // is kept; a quota whose group is missing from table 0 gets an empty group
                    // name, which later keeps it out of the Excel sheet.
                    foreach (
                        QuotaValueInfoExtended quotaValueExtended in
                        from QuotaValueInfo q in quotaValuesInfo where q.QuotaAllocatedValue != 0 select new QuotaValueInfoExtended(q)
                                {GroupName = quotasGroups.ContainsKey(q.GroupId) ? quotasGroups[q.GroupId].GroupName : ""})
                    {
                        if (quotaValueExtended.IsOffice365Quota)
                        {
                            // The predicate checks the full unfiltered quota list, including
                            // zero-allocated quotas, for a name of "Mos.O." plus the candidate
                            // offer id, compared case-insensitively; for example, a candidate
                            // "abc" matches a quota named "MOS.O.ABC".
                            var o365OffersInfo = _dataProvider.GetO365OfferById(
                                quotaValueExtended.Office365OfferId, ol =>
                                    {
                                        return quotaValuesInfo.Any(o => o.QuotaName.Equals("Mos.O." + ol, StringComparison.InvariantCultureIgnoreCase));
                                    });
                            // Each prerequisite chain is flattened into a colon-separated id
                            // string: offers with ids 10 and 20 build "10:20:", and TrimEnd turns
                            // that into "10:20", which can later match a license's OfferIdsChain.
                            var possibleParentOfferIdsChains = O365Offer.GetPrerequisiteOffersInfo(o365OffersInfo)
                                .Select(po => po.Aggregate("", (s, o365Offer) => s + o365Offer.OfferId + ":").TrimEnd(':')); 
                            quotaValueExtended.PossibleParentOfferIdsChains = possibleParentOfferIdsChains.ToList();
                        }

                        // Both plain and Office 365 quotas go into the item here, before license
                        // usage is added.
                        customersQuotasReportItem.QuotasInfo.Add(quotaValueExtended);
                    }

                    //process MOS usage
                    List<Organization> orgs = _organizationController.Value.GetOrganizations(pack.PackageId, true);
                    // Each organization is processed inside its own try block, so a failure in one
                    // organization is logged and the rest are still processed.
                    foreach (Organization org in orgs)
                    {
                        // Called once per organization, before its settings or license statistics
                        // are read.
                        _taskManager.InterruptionPoint();
                        try
                        {
                            OrganizationO365Settings o365Settings =
                                _organizationController.Value.GetOrganizationO365Settings(org.Id);
                            // The null-conditional skips both organizations without settings and
                            // settings without a tenant id.
                            if (o365Settings?.TenantId != null)
                            {
                                IEnumerable<O365LicenseStatisticsItem> o365LicenseStatisticsItem =
                                    _office365LicensesController.Value.GetO365LicenseStatistics(org.Id, false, false).Items;
                                // Only enabled licenses whose Total equals TotalPartner count
                                // toward the report.
                                using (var enumerator = (from s in o365LicenseStatisticsItem
                                    where s.Status == "Enabled" && s.Total == s.TotalPartner
                                    select s).GetEnumerator())
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        O365LicenseStatisticsItem licenseStatisticsItem = enumerator.Current;
                                        // A license matches the first quota whose own offer id or
                                        // any of its prerequisite chains equals the license's
                                        // offer chain, ignoring case.
                                        QuotaValueInfoExtended quotaInfo = customersQuotasReportItem.QuotasInfo.FirstOrDefault(qi =>
                                            qi.Office365OfferId.Equals(licenseStatisticsItem.OfferIdsChain, StringComparison.OrdinalIgnoreCase)
                                            || qi.PossibleParentOfferIdsChains.Any(pch => licenseStatisticsItem.OfferIdsChain.Equals(pch, StringComparison.OrdinalIgnoreCase)));

                                        if (quotaInfo != null)
                                        {
                                            // The subscription quantity adds up across
                                            // organizations and licenses, but the assigned count
                                            // is overwritten, so the last match wins: TotalPartner
                                            // values 5 and 3 give 8, with Assigned taken from the
                                            // second.
                                            quotaInfo.O365SubscriptionQuantity += licenseStatisticsItem.TotalPartner;
                                            quotaInfo.O365AssignedLicenses = licenseStatisticsItem.Assigned;
                                        }
                                        else
                                        {  //if quotaInfo was not found we probably are trying to add addon that was not added to quota list
                                         
                                            // The quota name takes only the first id of the chain,
                                            // so "10:20" becomes "Mos.O.10".
                                            var quota = new QuotaValueInfo
                                                {QuotaName = "Mos.O." + licenseStatisticsItem.OfferIdsChain.Split(':').First()};
                                            quota.GroupId = MosGroupId;
                                            quota.QuotaDescription = licenseStatisticsItem.NameChain;
                                            quota.QuotaTypeId = 2; // Boolean
                                            // If group 50 is absent from the group table, this
                                            // row's group name is empty and the Excel sheet leaves
                                            // it out.
                                            var newQuotaInfo = new QuotaValueInfoExtended (quota)
                                                {
                                                    GroupName = quotasGroups.ContainsKey(MosGroupId) ? quotasGroups[MosGroupId].GroupName : "",
                                                    O365AssignedLicenses = licenseStatisticsItem.Assigned,
                                                    O365SubscriptionQuantity = licenseStatisticsItem.TotalPartner
                                                };

                                            customersQuotasReportItem.QuotasInfo.Add(newQuotaInfo);
                                        }
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is recorded against the organization name and the loop
                            // moves on.
                            _taskManager.WriteError(ex, "Organization " + org.Name);
                        }
                    }
                    // The item is added even if some organizations failed, with whatever usage was
                    // collected.
                    customersQuotasReportItems.Add(customersQuotasReportItem);
                }
            }

            return customersQuotasReportItems;
        }

        /// <summary>
        /// Converts the report items into the workbook bytes by way of GenerateReportData.
        /// </summary>
        public byte[] GetReportExcelData(List<CustomersQuotasReportItem> reportData)
        {
            ExcelReportGenerator reportGenerator = new ExcelReportGenerator(GenerateReportData(reportData));
            return reportGenerator.Generate().ToArray();
        }

        #endregion

        #region Privates

        /// <summary>
        /// Produces a single sheet holding all report items.
        /// </summary>
        private IEnumerable<ExcelSheetReportData> GenerateReportData(List<CustomersQuotasReportItem> reportData)
        {
            List<ExcelSheetReportData> result = new List<ExcelSheetReportData>();
            string name = "CustomersQuotasReport";

            IEnumerable<ExcelSheetColumn> columns = GenerateExcelReportData(reportData);
            if (columns != null)
            {
                result.Add(new ExcelSheetReportData {Name = name, Columns = columns});
            }

            return result;
        }

        /// <summary>
        /// Every column must receive exactly one value per row, so each branch below adds to all
        /// nine lists to keep rows aligned across columns.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(
            List<CustomersQuotasReportItem> reportData)
        {
            ExcelSheetColumn customer = new ExcelSheetColumn
                {
                    Name = "Customer",
                    Width = 30,
                    Values = new List<string>()
                };
            ExcelSheetColumn space = new ExcelSheetColumn
                {
                    Name = "Space",
                    Width = 30,
                    Values = new List<string>()
                };
            ExcelSheetColumn group = new ExcelSheetColumn
                {
                    Name = "Group",
                    Width = 20,
                    Values = new List<string>()
                };
            ExcelSheetColumn quota = new ExcelSheetColumn
                {
                    Name = "Quota Name",
                    Width = 60,
                    Values = new List<string>()
                };
            ExcelSheetColumn allocatedValue = new ExcelSheetColumn
                {
                    Name = "Allocated",
                    Width = 20,
                    Values = new List<string>()
                };
            ExcelSheetColumn usedValue = new ExcelSheetColumn
                {
                    Name = "Used",
                    Width = 20,
                    Values = new List<string>()
                };
            ExcelSheetColumn availableValue = new ExcelSheetColumn
                {
                    Name = "Available",
                    Width = 20,
                    Values = new List<string>()
                };

            ExcelSheetColumn o365SubscriptionQuantity = new ExcelSheetColumn
            {
                Name = "o365 Subscription",
                Width = 20,
                Values = new List<string>()
            };

            ExcelSheetColumn o365AssignedLicenses = new ExcelSheetColumn
            {
                Name = "o365 Used",
                Width = 20,
                Values = new List<string>()
            };
            // Each report item starts with a header row holding the bold customer and package
            // names and blanks elsewhere, followed by one row per shown quota.
            foreach (CustomersQuotasReportItem reportItem in reportData)
            {
                customer.Values.Add(ExcelReportGenerator.Bold + reportItem.Customer.UserName);
                space.Values.Add(ExcelReportGenerator.Bold + reportItem.Package.PackageName);
                group.Values.Add(string.Empty);
                quota.Values.Add(string.Empty);
                allocatedValue.Values.Add(string.Empty);
                usedValue.Values.Add(string.Empty);
                availableValue.Values.Add(string.Empty);
                o365SubscriptionQuantity.Values.Add(string.Empty);
                o365AssignedLicenses.Values.Add(string.Empty);
                //
                //filter all quotas witch have group name (that filters  out all quotas that has been added from addons package) 
                //
                var sortedQuotas = from q in reportItem.QuotasInfo
                    where !string.IsNullOrEmpty(q.GroupName)
                    orderby q.GroupId, q.IsOffice365Quota
                    select q;

                foreach (QuotaValueInfoExtended quotaValue in sortedQuotas)
                {
                    customer.Values.Add(ExcelReportGenerator.Light + reportItem.Customer.UserName);
                    space.Values.Add(ExcelReportGenerator.Light + reportItem.Package.PackageName);
                    group.Values.Add(quotaValue.GroupName);
                    // Marks an Office 365 quota red when a finite allocation is below the
                    // subscribed quantity: allocated 5 with 8 subscribed is red, while unlimited
                    // (-1) is never marked.
                    string needHighlightDiscrepancyMosQuota = quotaValue.IsOffice365Quota
                                                              && quotaValue.QuotaAllocatedValue >= 0
                                                              && quotaValue.QuotaAllocatedValue < quotaValue.O365SubscriptionQuantity
                                                                  ? ExcelReportGenerator.Red
                                                                  : "";
                    quota.Values.Add(needHighlightDiscrepancyMosQuota + quotaValue.QuotaDescription);
                    // -1 is written as right-aligned "unlimited" text in place of the number.
                    string allocated = quotaValue.QuotaAllocatedValue != -1 ? quotaValue.QuotaAllocatedValue.ToString() : ExcelReportGenerator.RightAlign + "unlimited";
                    string available = quotaValue.QuotaAvailableValue != -1 ? quotaValue.QuotaAvailableValue.ToString() : ExcelReportGenerator.RightAlign + "unlimited";
                    allocatedValue.Values.Add(allocated);
                    // Used turns red only when a positive allocation is exceeded: allocated 10 and
                    // used 12 is red, while allocated 0 or -1 is not.
                    string highlightDiscrepancy = quotaValue.QuotaAllocatedValue > 0
                                                  && quotaValue.QuotaUsedValue > quotaValue.QuotaAllocatedValue
                                                      ? ExcelReportGenerator.Red
                                                      : "";
                    usedValue.Values.Add($"{highlightDiscrepancy}{quotaValue.QuotaUsedValue}");
                    availableValue.Values.Add(available);
                    if (quotaValue.IsOffice365Quota)
                    {
                        // Uses the same red marker as the quota name, so both cells flag the same
                        // shortfall.
                        o365SubscriptionQuantity.Values.Add($"{needHighlightDiscrepancyMosQuota}{quotaValue.O365SubscriptionQuantity}");
                        // Assigned licenses are red when they exceed the subscribed quantity, for
                        // example 9 assigned against 8.
                        string highlightMoreAssignedThenTotalSubscriptionAmount = quotaValue.O365AssignedLicenses > quotaValue.O365SubscriptionQuantity
                            ? ExcelReportGenerator.Red
                            : "";
                        o365AssignedLicenses.Values.Add($"{highlightMoreAssignedThenTotalSubscriptionAmount}{quotaValue.O365AssignedLicenses}");
                    }
                    else
                    {
                        // Non-Office 365 rows still take empty cells here to keep every column the
                        // same length.
                        o365SubscriptionQuantity.Values.Add(string.Empty);
                        o365AssignedLicenses.Values.Add(string.Empty);
                    }
                }
            }

            // Column order in the sheet differs from build order: Available comes last, after both
            // Office 365 columns.
            return new List<ExcelSheetColumn>
                {customer, space, group, quota, allocatedValue, usedValue, o365SubscriptionQuantity, o365AssignedLicenses, availableValue};
        }

        #endregion
    }
}
