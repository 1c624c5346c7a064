/*
 * Builds a report of add-on changes for the customers under a reseller's package and shapes it
 * into letter models for email templates. IdentifyChangesReportData goes from the package owner to
 * their customers, then to each customer's packages and add-ons. It writes a history record when
 * an add-on has no history or differs from its latest entry, then collects each add-on's history
 * from the package. FormatIdentifyChangesReportDataForLetter turns each history list into old/new
 * pairs per change, one letter per customer. Failures are logged through the task manager and skip
 * only the affected customer, package or entry, while OperationCanceledException is rethrown.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.Packages.Reports
{
    /// <summary>
    /// Holds no report state between calls; each call to GetSpaceAddonsChangesFormattedForLetter
    /// rebuilds the report from the controllers.
    /// </summary>
    public class CheckSpaceAddonsChangesReportLogic : ICheckSpaceAddonsChangesReportLogic
    {
        /// <summary>
        /// The package and user controllers are reached through their Value property at each use.
        /// </summary>
        private readonly TalleRex.Base.Defer.Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly TalleRex.Base.Defer.Defer<IUserController> _userController;

        public CheckSpaceAddonsChangesReportLogic(ITaskManager taskManager, TalleRex.Base.Defer.Defer<IUserController> userController, TalleRex.Base.Defer.Defer<IPackageController> packageController)
        {
            _taskManager       = taskManager;
            _userController    = userController;
            _packageController = packageController;
        }

        // This method will provide the report data in a format that is consumable by the Email Templates.
        public List<SpaceAddonsHistoryNotificationLetter> GetSpaceAddonsChangesFormattedForLetter(int parentPackageId)
        {
            // Identify Space Add-Ons Changes.
            var reportData = IdentifyChangesReportData(parentPackageId);

            // Create expected format for letter.
            var data = FormatIdentifyChangesReportDataForLetter(reportData);

            return data;
        }

        #region Internal Methods

        /// <summary>
        /// Returns one entry per customer that has at least one package with add-on history, so
        /// customers and packages with nothing to report are left out of the letters. As a side
        /// effect it writes new add-on history records before reading history back.
        /// </summary>
        private List<CheckSpaceAddonsChangesReportData> IdentifyChangesReportData(int parentPackageId)
        {
            var reportData = new List<CheckSpaceAddonsChangesReportData>();

            // 1. Start at Reseller Level.
            var parentUser = _packageController.Value.GetPackageOwner(parentPackageId);

            // 2. Identify Customers.
            var customers = _userController.Value.GetUsers(parentUser.Id, true, false, false);
            _taskManager.Write($"Customers Count:{customers.Count}");

            // 3. Loop through each Customer.
            foreach (var u in customers)
            {
                _taskManager.InterruptionPoint();
                _taskManager.Write("Start for Customer:'" + u.UserName + "'");

                // Filled per package below, and it is kept even if the loop fails part way, so
                // packages handled before an error can still be reported.
                var packageItems = new List<CheckSpaceAddonsChangesReportDataPackageItem>();

                try
                {
                    // 4. Identify Packages.
                    var packages = _packageController.Value.GetPackages(u.UserId);
                    _taskManager.Write($"Packages Count:{packages.Count}");

                    // 5. Loop through each Package.
                    foreach (var package in packages)
                    {
                        _taskManager.InterruptionPoint();
                        _taskManager.Write("Start for Package:'" + package.PackageName + "'");

                        var addonsHistory = new List<CheckSpaceAddonsChangesReportAddonHistory>();
                        try
                        {
                            // 5. Identify Packages Add-Ons.
                            var packageAddons = _packageController.Value.GetPackageAddonsList(package.PackageId);

                            // Loop through each Package Add-On.
                            foreach (var addon in packageAddons)
                            {
                                // Get latest form Add-On History.
                                var addonOldData = _packageController.Value.GetPackageAddonHistorySingleLatest(package.PackageId, addon.PackageAddonId);

                                // A null latest entry means the add-on has no history yet, so it
                                // is recorded as Added to give later runs a baseline. Nothing else
                                // is compared for it in this pass.
                                if (addonOldData == null)
                                {
                                    // It seems the 'Add-On' was never properly recorded in 'Add-On History' Table. We will create from now on for future data points.
                                    _packageController.Value.StorePackageAddonHistory(addon, Base.Packages.PackageAddonHistoryActionEnum.Added, true);
                                }
                                else
                                {
                                    // 6. Compare addons and identify changes.
                                    var isEqual = IsAddonDataAndHistoryEqual(addon, addonOldData);
                                    // Only a difference in plan, quantity, purchase date, comments
                                    // or status triggers a new Updated record. The change is
                                    // attributed to the reseller owner's user id, not to the
                                    // customer.
                                    if (!isEqual)
                                    {
                                        // Data changed since last update so create a new record with updated data.
                                        addon.ModifiedByUserId = parentUser.Id;
                                        _packageController.Value.StorePackageAddonHistory(addon, Base.Packages.PackageAddonHistoryActionEnum.Updated, false);
                                    }
                                }
                            }

                            // Read after the writes above, so records stored in this pass are
                            // included. It covers every add-on id found in the history, which can
                            // include ids that no longer appear in the current add-on list.
                            var addonHistoryAll = _packageController.Value.GetPackageAddonsHistory(package.PackageId, false);
                            if (addonHistoryAll.Any())
                            {
                                // Loop through each Package Add-On ID.
                                var addonIds = addonHistoryAll.Select(x => x.PackageAddonID).Distinct().ToList();
                                foreach(var aId in addonIds)
                                {
                                    // The latest entry for this add-on id, fetched with the extra
                                    // flag set. It becomes AddonOldData, which the letter
                                    // formatter uses as the "old" side of the oldest change.
                                    var addonOldData = _packageController.Value.GetPackageAddonHistorySingleLatest(package.PackageId, aId, true);
                                    var changes = addonHistoryAll.Where(x => x.PackageAddonID == aId).ToList();

                                    addonsHistory.Add(new CheckSpaceAddonsChangesReportAddonHistory
                                    {
                                        PackageAddonId  = aId,
                                        AddonOldData    = addonOldData,
                                        AddonChangesHistory = changes,
                                    });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error here drops only the rest of this package. Any add-on
                            // history already gathered for it is still added below.
                            _taskManager.WriteError(ex);
                        }

                        // List of 'Add-Ons' changes.
                        if (addonsHistory.Any())
                        {
                            // A package is reported only when at least one add-on id had history.
                            packageItems.Add(new CheckSpaceAddonsChangesReportDataPackageItem 
                            { 
                                Package       = package, 
                                AddonsHistory = addonsHistory 
                            });
                        }

                        _taskManager.Write("End for Package:'" + package.PackageName + "'");
                    }
                }
                catch (OperationCanceledException) // Task cancelled by the user
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure skips the rest of this customer's packages and is logged,
                    // and the loop moves on to the next customer.
                    _taskManager.WriteError(ex);
                }

                // 11. Track changes as 'Customer => Package => Add-On'
                if (packageItems.Any())
                {
                    reportData.Add(new CheckSpaceAddonsChangesReportData 
                    { 
                        Customer     = u,
                        PackageItems = packageItems,
                    });
                }

                _taskManager.Write("End for Customer:'" + u.UserName + "'");
            }

            return reportData;
        }

        /// <summary>
        /// Decides whether the add-on still matches its latest history entry; any single field
        /// difference makes it unequal. Comments are compared ignoring case, and null counts as
        /// empty: null against "" is equal, and "Note" against "note" is equal. An unset
        /// PurchaseDate (DateTime default) is swapped for SqlDateTime.MinValue before comparing.
        /// That way it equals a history entry holding that minimum instead of always counting as a
        /// change.
        /// </summary>
        private bool IsAddonDataAndHistoryEqual(Base.Packages.PackageAddonInfo addon, Base.Packages.PackageAddonHistory addonHistory)
        {
            // SQLServer has issues handling Date that is older than 1/1/1753. An example wold be 01/01/0001 which is the default value for .Net but not acceptable by SQLServer.
            var importDate = addon.PurchaseDate == default ? global::System.Data.SqlTypes.SqlDateTime.MinValue.Value : addon.PurchaseDate;

            return
                (
                    addon.PlanId == addonHistory.PlanID &&
                    addon.Quantity == addonHistory.Quantity &&
                    importDate == addonHistory.PurchaseDate &&
                    string.Equals(addon.Comments ?? string.Empty, addonHistory.Comments ?? string.Empty, StringComparison.OrdinalIgnoreCase) &&
                    addon.StatusId == addonHistory.StatusID
                );
        }

        /// <summary>
        /// Flattens each customer's packages and add-ons into one list of change rows and wraps it
        /// in a letter. A row or customer that fails to format is logged and skipped, and customers
        /// with no rows get no letter.
        /// </summary>
        private List<SpaceAddonsHistoryNotificationLetter> FormatIdentifyChangesReportDataForLetter(List<CheckSpaceAddonsChangesReportData> reportData)
        {
            var finalResult = new List<SpaceAddonsHistoryNotificationLetter>();

            foreach (var data in reportData)
            {
                try
                {
                    var allChanges = new List<CheckSpaceAddonsChangesReportDataFormattedSpaceAddonsInfo>();
                    foreach (var packageItem in data.PackageItems)
                    {
                        foreach (var addonHistory in packageItem.AddonsHistory)
                        {
                            // Ordered newest first, with Id breaking ties between equal dates.
                            // Each entry's "old" side is then the next entry in the list.
                            var changes = addonHistory.AddonChangesHistory.OrderByDescending(x => x.ModifiedDate).ThenByDescending(x => x.Id).ToList();
                            for (var i = 0; i < changes.Count; i++)
                            {
                                try
                                {
                                    // get full changed history
                                    var old = (i == changes.Count - 1) ? FormatAddonHistoryInfo(addonHistory.AddonOldData) : FormatAddonHistoryInfo(changes[i + 1]);
                                    var cur = FormatAddonHistoryInfo(changes[i]);
                                    // A Removed entry has no new state, so its own data is shown
                                    // as old and the new side becomes the all-empty info.
                                    if (changes[i].Action == Base.Packages.PackageAddonHistoryActionEnum.Removed)
                                    {
                                        old = cur;
                                        cur = FormatAddonHistoryInfo(null);
                                    }

                                    var allDataFmt = new CheckSpaceAddonsChangesReportDataFormattedSpaceAddonsInfo
                                    {
                                        SpaceName = packageItem.Package.PackageName,
                                        PackageId = packageItem.Package.PackageId,
                                        PackageAddonId = addonHistory.PackageAddonId,
                                        AddonInfoOld = old,
                                        AddonInfoNew = cur,
                                        Action = changes[i].Action.ToString(),
                                        ModifiedBy = changes[i].ModifiedByFullName ?? string.Empty,
                                        ModifiedDate = changes[i].ModifiedDate.ToString("G"),
                                    };
                                    allChanges.Add(allDataFmt);
                                }
                                catch (Exception ex)
                                {
                                    // Only this one change row is dropped; the remaining entries
                                    // of the add-on are still formatted.
                                    _taskManager.WriteError(ex, $"Error on 'FormatIdentifyChangesReportData'. Formatting addon id:'{addonHistory.PackageAddonId}'. Package Id:'{packageItem.Package.PackageId}'.");
                                }
                            }
                        }
                    }

                    // Collect is data exists.
                    if (allChanges.Any())
                    {
                        // Rows are grouped by space name and shown newest first within each space.
                        // CustomerName turns null first or last names into empty text, so both
                        // missing gives a single space.
                        finalResult.Add(new SpaceAddonsHistoryNotificationLetter
                        {
                            Customer = data.Customer,
                            CustomerUsername = data.Customer.UserName,
                            CustomerName = (data.Customer.FirstName ?? string.Empty) + " " + (data.Customer.LastName ?? string.Empty),
                            History = allChanges.OrderBy(x => x.SpaceName).ThenByDescending(x => DateTime.Parse(x.ModifiedDate)).ToList()
                        });
                    }
                }
                catch (Exception ex)
                {
                    // The whole customer is skipped and no letter is built for them.
                    _taskManager.WriteError(ex, $"Error on 'FormatIdentifyChangesReportData' for customer id:'{data.Customer.Id}'.");
                }
            }

            return finalResult;
        }

        /// <summary>
        /// Converts one history entry into display strings for a letter row. Null gives every field
        /// as empty text, which is how the new side of a Removed row is shown blank.
        /// </summary>
        private CheckSpaceAddonsChangesReportDataFormattedSpaceAddonInfo FormatAddonHistoryInfo(Base.Packages.PackageAddonHistory addonHistory)
        {
            if (addonHistory == null)
            {
                return new CheckSpaceAddonsChangesReportDataFormattedSpaceAddonInfo
                {
                    AddonName     = string.Empty,
                    Comments      = string.Empty,
                    CreatedDate   = string.Empty,
                    EcommerceManaged = string.Empty,
                    Quantity      = string.Empty,
                    Status        = string.Empty,
                    Ticket        = string.Empty,
                };
            }

            var resultFmt = new CheckSpaceAddonsChangesReportDataFormattedSpaceAddonInfo
            {
                AddonName        = addonHistory.AddonName ?? string.Empty,
                Comments         = addonHistory.Comments ?? string.Empty,
                CreatedDate      = addonHistory.PurchaseDate != global::System.Data.SqlTypes.SqlDateTime.MinValue.Value ? addonHistory.PurchaseDate.ToShortDateString() : string.Empty,
                EcommerceManaged = addonHistory.EcommerceManaged ? "Yes" : "No",
                Quantity         = addonHistory.Quantity.ToString(),
                Status           = addonHistory.Status.ToString(),
                Ticket           = addonHistory.Ticket ?? string.Empty,
            };

            return resultFmt;
        }
        #endregion
    }
}
