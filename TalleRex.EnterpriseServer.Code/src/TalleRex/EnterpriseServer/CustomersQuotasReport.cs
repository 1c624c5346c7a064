/*
 * Builds a quota report with one block per customer and space, and renders it as a one-sheet Excel
 * workbook. ReportGenerate walks each user from UserController.GetUsers and then each of their
 * packages. It turns the package's quota dataset into QuotaValueInfoExtended rows and attaches
 * possible prerequisite offer chains to Office 365 quotas. It then merges the license statistics
 * of every organization that has an Office 365 tenant into matching rows, or into new rows when
 * nothing matches. GetReportExcelData passes that list through GenerateReportData and
 * GenerateExcelReportData, which flatten it into parallel column value lists for
 * ExcelReportGenerator; the returned list is the only link between the two steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer
{
    public class CustomersQuotasReport
    {
        /// <summary>
        /// Group id given to the extra Office 365 rows made from license statistics that match no
        /// package quota; its display name comes from the package's own group table.
        /// </summary>
        private const int MosGroupId = 50;

        /// <summary>
        /// Returns one item per customer and package pair, even for packages with no quotas, in the
        /// order the controllers return users and packages.
        /// </summary>
        public static List<CustomersQuotasReportItem> ReportGenerate()
        {
            List<CustomersQuotasReportItem> reportList = new List<CustomersQuotasReportItem>();
            // Customers
            List<UserInfo> customers = UserController.GetUsers(1, true, false);
            foreach (UserInfo customer in customers)
            {
                // Packages                
                List<PackageInfo> packageList = PackageController.GetPackages(customer.UserId);
                foreach (var package in packageList)
                {
                    var reportItem = new CustomersQuotasReportItem { Customer = customer, Package = package };
                    var ds = PackageController.GetPackageQuotas(package.PackageId);
                    // The first table maps GroupID to GroupName; ToDictionary throws if a GroupID
                    // appears twice.
                    var groupDict = ds.Tables[0].AsEnumerable().Select(g => new { GroupId = g.Field<int>("GroupID"), GroupName = g.Field<string>("GroupName") }).ToDictionary(arg => arg.GroupId);

                    // The second table holds the quota rows; rows with allocated value 0 are
                    // dropped, so -1 (shown later as unlimited) and positive limits remain.
                    var rqList = ds.Tables[1].AsEnumerable().Select(pq => new QuotaValueInfo
                    {
                        GroupId = pq.Field<int>("GroupId"),
                        QuotaName = pq.Field<string>("QuotaName"),
                        QuotaDescription = pq.Field<string>("QuotaDescription"),
                        QuotaId = pq.Field<int>("QuotaID"),
                        QuotaTypeId = pq.Field<int>("QuotaTypeID"),
                        QuotaAllocatedValue = pq.Field<int>("QuotaValue"),
                        QuotaUsedValue = pq.Field<int>("QuotaUsedValue")
                    }).ToList().Where(q => q.QuotaAllocatedValue != 0);
                    foreach (var pq in rqList)
                    {
                        //quota is assigned to package
                        var studyItem = new QuotaValueInfoExtended(pq)
                        {
                            GroupName = groupDict.ContainsKey(pq.GroupId) ? groupDict[pq.GroupId].GroupName : ""
                        };
                        if (studyItem.IsOffice365Quota)
                        {
                            var offer = DataProvider.GetO365OfferById(studyItem.Office365OfferId);

                            var offerChain = Office365.O365Offer.GetPrerequisiteOffersInfo(offer);
                            // Each prerequisite path becomes a colon-joined string of offer ids:
                            // offers X then Y give "X:Y:" from Aggregate, and TrimEnd turns it
                            // into "X:Y".
                            var possiblePrerequisiteOfferIdsChains = offerChain.Select(po => po.Aggregate("", (s, o365Offer) => s + o365Offer.OfferId + ":").TrimEnd(':')).ToList();
                            studyItem.PossibleParentOfferIdsChains = possiblePrerequisiteOfferIdsChains;
                        }

                        // For this quota the stored used value is replaced by the seat count the
                        // Belnetia controller reports for the space.
                        if (studyItem.QuotaName == "Belnetia.AgentNumber")
                        {
                            studyItem.QuotaUsedValue = Singleton<BelnetiaController>.Inst.GetBelnetiaSeatsAllowedForCustomer(package.PackageId);
                        }

                        reportItem.QuotasInfo.Add(studyItem);
                    }

                    // Only organizations whose Office 365 settings carry a tenant id contribute
                    // license statistics.
                    var packageOrgs = OrganizationController.GetOrganizations(package.PackageId, true);
                    foreach (var packageOrg in packageOrgs)
                    {
                        var o365Settings = OrganizationController.GetOrganizationO365Settings(packageOrg.Id);
                        if (o365Settings?.TenantId != null)
                        {
                            var o365Statistics = MicrosoftOnlineServicesController.GetO365LicenseStatistics(packageOrg.Id, false);
                            // Counts only enabled subscriptions whose Total equals TotalPartner.
                            foreach (var licenseStatisticsItem in o365Statistics.Items.Where(s => s.Status == "Enabled" && s.Total == s.TotalPartner))
                            {
                                // A statistic goes to the first quota whose offer id equals its
                                // chain, or whose offer id plus ":" plus one of its prerequisite
                                // chains equals it, ignoring case; for example, quota offer "X"
                                // with prerequisite chain "Y" matches the chain "X:Y".
                                var qExtended = reportItem.QuotasInfo.FirstOrDefault(qi => qi.Office365OfferId.Equals(licenseStatisticsItem.OfferIdsChain, StringComparison.OrdinalIgnoreCase)
                                        || qi.PossibleParentOfferIdsChains.Any(pch => 
                                            licenseStatisticsItem.OfferIdsChain.Equals(qi.Office365OfferId+":"+pch,StringComparison.OrdinalIgnoreCase)
                                        ));

                                if (qExtended != null)
                                {
                                    // Several organizations in one package can match the same
                                    // quota, so the values are summed, not overwritten.
                                    qExtended.O365SubscriptionQuantity += licenseStatisticsItem.TotalPartner;
                                    qExtended.O365AssignedLicenses += licenseStatisticsItem.Assigned;
                                }
                                else
                                {
                                    // An unmatched statistic becomes a new row named after the
                                    // first offer id in its chain; its allocated and used values
                                    // stay at their defaults.
                                    var offerId = licenseStatisticsItem.OfferIdsChain.Split(':').First();
                                    QuotaValueInfoExtended quotaEx = new QuotaValueInfoExtended(new QuotaValueInfo
                                    {
                                        QuotaName = "Mos.O." + offerId,
                                        GroupId = MosGroupId,
                                        QuotaDescription = licenseStatisticsItem.NameChain,
                                        QuotaTypeId = 2
                                    })
                                    {
                                        // If the package has no group 50, the name is empty and
                                        // GenerateExcelReportData leaves the row out.
                                        GroupName = groupDict.ContainsKey(MosGroupId) ? groupDict[MosGroupId].GroupName : "",
                                        O365AssignedLicenses = licenseStatisticsItem.Assigned,
                                        O365SubscriptionQuantity = licenseStatisticsItem.TotalPartner
                                    };
                                    reportItem.QuotasInfo.Add(quotaEx);
                                }
                            }
                        }
                    }
                    reportList.Add(reportItem);
                }
            }
            return reportList;
        }

        public static byte[] GetReportExcelData(List<CustomersQuotasReportItem> reportData)
        {
            // The report is flattened into sheet data, and the generator's output is returned as a
            // byte array.
            var excelGenerator = new TalleRex.EnterpriseServer.Code.Reports.ExcelReportGenerator(GenerateReportData(reportData));
            return excelGenerator.Generate().ToArray();
        }

        /// <summary>
        /// Wraps the columns in a single sheet named "CustomersQuotasReport"; if the columns are
        /// null, the result is an empty list.
        /// </summary>
        private static IEnumerable<TalleRex.EnterpriseServer.Code.Reports.ExcelSheetReportData> GenerateReportData(List<CustomersQuotasReportItem> reportData)
        {
            var spreadSheetData = new List<TalleRex.EnterpriseServer.Code.Reports.ExcelSheetReportData>();
            string sheetName = "CustomersQuotasReport";
            var excelColumns = GenerateExcelReportData(reportData);
            if (excelColumns != null)
            {
                spreadSheetData.Add(new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetReportData { Name = sheetName, Columns = excelColumns });
            }

            return spreadSheetData;
        }
        /// <summary>
        /// Builds nine parallel columns in which index i of every column forms one spreadsheet row,
        /// so each branch below must add exactly one value to each column. The bold, light, red and
        /// rightAlign markers are prefixed to cell text for ExcelReportGenerator.
        /// </summary>
        private static IEnumerable<TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn> GenerateExcelReportData(List<CustomersQuotasReportItem> reportData)
        {
            string bold = TalleRex.EnterpriseServer.Code.Reports.ExcelReportGenerator.Bold;
            string light = TalleRex.EnterpriseServer.Code.Reports.ExcelReportGenerator.Light;
            string red = TalleRex.EnterpriseServer.Code.Reports.ExcelReportGenerator.Red;
            string rightAlign = TalleRex.EnterpriseServer.Code.Reports.ExcelReportGenerator.RightAlign;
            var customerCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "Customer", Width = 30, Values = new List<string>() };
            var spaceCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "Space", Width = 30, Values = new List<string>() };
            var groupCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "Group", Width = 20, Values = new List<string>() };
            var nameCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "Quota Name", Width = 60, Values = new List<string>() };
            var allocatedCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "Allocated", Width = 20, Values = new List<string>() };
            var usedCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "Used", Width = 20, Values = new List<string>() };
            var availableCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "Available", Width = 20, Values = new List<string>() };
            var subscriptionCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "o365 Subscription", Width = 20, Values = new List<string>() };
            var asknCol = new TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn { Name = "o365 Used", Width = 20, Values = new List<string>() };
            // Each report item starts with a bold header row that fills only the customer and
            // space cells.
            foreach (var item in reportData)
            {
                customerCol.Values.Add(bold + item.Customer.UserName);
                spaceCol.Values.Add(bold + item.Package.PackageName);
                groupCol.Values.Add(string.Empty);
                nameCol.Values.Add(string.Empty);
                allocatedCol.Values.Add(string.Empty);
                usedCol.Values.Add(string.Empty);
                availableCol.Values.Add(string.Empty);
                subscriptionCol.Values.Add(string.Empty);
                asknCol.Values.Add(string.Empty);
                // Rows with an empty group name are skipped; rows are ordered by group id, and
                // within a group non-Office 365 rows come before Office 365 rows because false
                // sorts before true.
                var list = item.QuotasInfo.Where(q => !string.IsNullOrEmpty(q.GroupName)).OrderBy(q => q.GroupId).ThenBy(q => q.IsOffice365Quota);
                foreach (var qi in list)
                {
                    customerCol.Values.Add(light + item.Customer.UserName);
                    spaceCol.Values.Add(light + item.Package.PackageName);
                    groupCol.Values.Add(qi.GroupName);
                    string color = "";
                    // Marks the name red when the limit is finite but below the subscription
                    // quantity; for example, allocated 5 and subscriptions 8. The same color is
                    // reused for the subscription cell.
                    if (qi.IsOffice365Quota && qi.QuotaAllocatedValue >= 0 && qi.QuotaAllocatedValue < qi.O365SubscriptionQuantity)
                    {
                        color = red;
                    }

                    nameCol.Values.Add(color + qi.QuotaDescription);
                    // -1 means unlimited and is written as right-aligned text instead of a number.
                    var qiValue = qi.QuotaAllocatedValue != -1 ? qi.QuotaAllocatedValue.ToString() : rightAlign + "unlimited";
                    var qaValue = qi.QuotaAvailableValue != -1 ? qi.QuotaAvailableValue.ToString() : rightAlign + "unlimited";

                    allocatedCol.Values.Add(qiValue);
                    // Used turns red only when a positive limit is exceeded, for example allocated
                    // 10 and used 12; an unlimited (-1) limit never turns red.
                    string color1 = qi.QuotaAllocatedValue > 0 && qi.QuotaUsedValue > qi.QuotaAllocatedValue ? red : "";
                    usedCol.Values.Add($"{color1}{qi.QuotaUsedValue}");
                    availableCol.Values.Add(qaValue);
                    if (qi.IsOffice365Quota)
                    {
                        subscriptionCol.Values.Add($"{color}{qi.O365SubscriptionQuantity}");
                        // The used Office 365 count turns red when assigned licenses exceed the
                        // subscription quantity, for example 9 assigned against 8.
                        var useO365Licence = qi.O365AssignedLicenses > qi.O365SubscriptionQuantity ? red : "";
                        asknCol.Values.Add($"{useO365Licence}{qi.O365AssignedLicenses}");
                    }
                    else
                    {
                        subscriptionCol.Values.Add(string.Empty);
                        asknCol.Values.Add(string.Empty);
                    }
                }
            }


            // Available is placed last, after the two Office 365 columns, not in the order the
            // columns were declared.
            return new List<TalleRex.EnterpriseServer.Code.Reports.ExcelSheetColumn>
            {
                customerCol, spaceCol, groupCol, nameCol, allocatedCol, usedCol,subscriptionCol, asknCol, availableCol
                
            };
        }
    }
}
