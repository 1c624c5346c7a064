/*
 * Reconciles an organization's locations with the active sites of its ConnectWise company, using
 * stored mapping records that pair a location id with a site id. The main method loads locations,
 * active sites and mappings, and deletes every mapping when both sides are empty. Otherwise it
 * passes mapped pairs to the by-id sync, drops mappings whose location or site is gone, then
 * reloads all three lists. It then creates sites for unmatched locations, optionally imports
 * unmatched sites, and pairs the rest by name. Every step adds report items to the returned list,
 * and errors are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.Providers.Base.HostedSolution;
using ConnectWiseProxy.GeneratedProxy;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Returns the report items gathered by all sub-steps; if any step throws, the exception is
        /// logged by the outer catch and the items gathered up to that point are still returned.
        /// </summary>
        private async Task<IEnumerable<ConnectWiseSyncContactsReportDataItem>> SyncOrganizationLocationsWithConnectWise(
            int orgId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            IEnumerable<ConnectWiseApiCompanyCountry> connectWiseCountries,
            IEnumerable<ConnectWiseApiCompanyState> connectWiseStates,
            IEnumerable<TalleRex.EnterpriseServer.Base.RegionalData.Country> countries,
            ConnectWiseSyncTaskInputDataModel taskInputDataModel)
        {
            _taskManager.Write($"Start sync of organization locations. Org Id:{orgId}.");
            var result = new List<ConnectWiseSyncContactsReportDataItem>();
            try
            {
                var locations = _organizationController.Value.GetOrganizationLocations(orgId);
                _taskManager.Write($"Org Locations count: {locations.Count}.");
                // Inactive sites are filtered out here, so a mapping that points at an inactive
                // site counts as unmatched and is removed below, just like one whose site was
                // deleted.
                var connectWiseCompanySites = connectWiseApiClient.GetCompanySites(connectWiseCompany.Id).Where(x => !x.Inactive).ToList();
                _taskManager.Write($"ConnectWise Company Sites count: {connectWiseCompanySites.Count}.");
                // These are the stored mapping records for the organization; each carries its own
                // Id plus an OrganizationLocationId and a CompanySiteId.
                var connectWiseOrganizationLocations = await _connectWiseController.Value.GetConnectWiseOrganizationLocations(orgId);
                _taskManager.Write($"ConnectWise Organization Locations Synced count: {connectWiseOrganizationLocations.Count()}.");

                // With no locations and no active sites, every mapping is stale, so each one is
                // deleted and an empty result is returned without any report items.
                if (locations.Count == 0 && connectWiseCompanySites.Count == 0)
                {
                    foreach (var connectWiseOrganizationLocation in connectWiseOrganizationLocations)
                    {
                        await _connectWiseController.Value.RemoveConnectWiseOrganizationLocation(orgId, connectWiseOrganizationLocation.Id);
                    }
                    return result;
                }
                // The by-id update and cleanup run only when mappings exist; with none, the add
                // and name-matching steps below work directly on the lists loaded above.
                if (connectWiseOrganizationLocations.Any())
                {
                    // A mapping is kept for updating only when both ends still exist. For example,
                    // a mapping of location 5 to site 12 where site 12 is inactive fails the
                    // second test and is not updated.
                    var connectWiseOrganizationLocationsToUpdate = connectWiseOrganizationLocations
                       .Where(x =>
                       locations.Any(l => l.Id == x.OrganizationLocationId)
                       &&
                       connectWiseCompanySites.Any(s => s.Id == x.CompanySiteId)
                       ).ToList();

                    result.AddRange(
                        await SyncOrganizationLocationsCynedexAndConnectWiseByIds(
                            orgId,
                            connectWiseOrganizationLocationsToUpdate,
                            locations,
                            connectWiseCompanySites,
                            connectWiseApiClient,
                            connectWiseCompany,
                            connectWiseCountries,
                            connectWiseStates,
                            countries,
                            taskInputDataModel.TestMode));
                    // The complement of the update list, by mapping Id: the mappings whose
                    // location or active site is missing.
                    var connectWiseOrganizationLocationsToRemove = connectWiseOrganizationLocations
                       .Where(x => !connectWiseOrganizationLocationsToUpdate.Any(c => c.Id == x.Id)).ToList();
                    // This try wraps the whole loop, so one failed removal is logged and the
                    // remaining removals in the loop are skipped, while the sync itself carries
                    // on.
                    try
                    {
                        foreach (var connectWiseOrganizationLocation in connectWiseOrganizationLocationsToRemove)
                        {
                            if (!locations.Any(x => x.Id == connectWiseOrganizationLocation.OrganizationLocationId)
                                ||
                                !connectWiseCompanySites.Any(x => x.Id == connectWiseOrganizationLocation.CompanySiteId))
                            {
                                await _connectWiseController.Value.RemoveConnectWiseOrganizationLocation(orgId, connectWiseOrganizationLocation.Id);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteError(e, $"Remove not matched mapping records");
                    }

                    //wait to update mapping
                    Thread.Sleep(DelayBeforeLocationsReload);
                    //update organization locations and company sites required for sync
                    locations = _organizationController.Value.GetOrganizationLocations(orgId);
                    // Sites and mappings are reloaded after the by-id sync and the removals so
                    // that the steps below see their effects.
                    connectWiseCompanySites = connectWiseApiClient.GetCompanySites(connectWiseCompany.Id).Where(x => !x.Inactive).ToList();
                    // Because deleted mappings are gone from this reload, their locations and
                    // sites become free to be created, imported or matched by name below.
                    connectWiseOrganizationLocations = await _connectWiseController.Value.GetConnectWiseOrganizationLocations(orgId);
                }

                // A location needs a new ConnectWise site only when no active site has the same
                // trimmed name, ignoring case, and no mapping references it. For example, location
                // " Main Office" and site "main office" count as a name match, so no site is
                // created.
                var locationsAddNewToConnectWise = locations.Where(l =>
                    !connectWiseCompanySites.Any(s => string.Equals(s.Name.Trim(), l.LocationName.Trim(), StringComparison.InvariantCultureIgnoreCase))
                    &&
                    !connectWiseOrganizationLocations.Any(s => s.OrganizationLocationId == l.Id)
                ).ToList();

                // Created sites are not added to connectWiseCompanySites, so the site lists built
                // below are based only on the sites loaded before this call.
                result.AddRange(
                    await SyncOrganizationLocationsAddNewToConnectWise(
                        orgId,
                        locationsAddNewToConnectWise,
                        connectWiseApiClient,
                        connectWiseCompany,
                        connectWiseCountries,
                        connectWiseStates,
                        countries,
                        taskInputDataModel.TestMode));
                // Mirrors the location rule: an active site is new to the local side when no
                // location shares its trimmed, case-insensitive name and no mapping references it.
                var companySitesAddNewToCynedex = connectWiseCompanySites.Where(s =>
                    !locations.Any(l => string.Equals(l.LocationName.Trim(), s.Name.Trim(), StringComparison.InvariantCultureIgnoreCase))
                    &&
                    !connectWiseOrganizationLocations.Any(x => x.CompanySiteId == s.Id)
                ).ToList();
                // Sites are imported only when this flag is set. Either way, the list computed
                // above is still used below to keep these sites out of name matching.
                if (taskInputDataModel.AddNewSitesFromCw)
                {
                    result.AddRange(
                        await SyncCompanySitesAddNewFromConnectWise(
                            orgId,
                            companySitesAddNewToCynedex,
                            connectWiseApiClient,
                            connectWiseCompany,
                            countries,
                            taskInputDataModel.TestMode,
                            taskInputDataModel.AddNewSitesFromCwWithActiveContactOnly));
                }

                // A location that is neither in the add list nor mapped must have a site with the
                // same name, so this list holds exactly the name-matched locations.
                var locationsLeftNotMatchedByName = locations.Where(l =>
                    !locationsAddNewToConnectWise.Any(s => s.Id == l.Id)
                    &&
                    !connectWiseOrganizationLocations.Any(s => s.OrganizationLocationId == l.Id)).ToList();
                // Likewise, an active site that is neither in the import list nor mapped has a
                // location with the same name.
                var companySitesNotMatchedByName = connectWiseCompanySites.Where(s =>
                    !companySitesAddNewToCynedex.Any(x => x.Id == s.Id)
                    &&
                    !connectWiseOrganizationLocations.Any(x => x.CompanySiteId == s.Id)
                ).ToList();
                // Pairs the name-matched locations and sites gathered in the two lists above.
                result.AddRange(
                    await SyncOrganizationLocationsCynedexAndConnectWiseByLocationName(
                        orgId,
                        locationsLeftNotMatchedByName,
                        companySitesNotMatchedByName,
                        connectWiseApiClient,
                        connectWiseCompany,
                        connectWiseCountries,
                        connectWiseStates,
                        countries,
                        taskInputDataModel.TestMode));
            }
            catch (Exception e)
            {
                // Reached when loading or any step throws without catching; the remaining steps
                // are skipped.
                _taskManager.WriteError(e, $"Error on locations sync for organization id:{orgId}.");
            }
            return result;
        }


        /// <summary>
        /// Creates one ConnectWise site per given location and stores a mapping for it. Null or
        /// empty input returns an empty list. Each location is handled in its own try, so a failure
        /// becomes a report item with an error message and the loop moves on to the next location.
        /// </summary>
        private async Task<IEnumerable<ConnectWiseSyncContactsReportDataItem>> SyncOrganizationLocationsAddNewToConnectWise(
            int orgId,
            IEnumerable<OrganizationLocation> locations,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            IEnumerable<ConnectWiseApiCompanyCountry> connectWiseCountries,
            IEnumerable<ConnectWiseApiCompanyState> connectWiseStates,
            IEnumerable<TalleRex.EnterpriseServer.Base.RegionalData.Country> countries,
            bool testMode)
        {
            _taskManager.Write("Start sync of new organization locations to ConnectWise.");
            var result = new List<ConnectWiseSyncContactsReportDataItem>();
            try
            {
                // The null-conditional keeps the log line working when locations is null, printing
                // 0 before the null check below returns.
                _taskManager.Write($"Total locations count:{locations?.Count() ?? 0}");
                if (locations == null || !locations.Any())
                {
                    return result;
                }
                foreach (var location in locations)
                {
                    try
                    {
                        // Resolves the display name by matching the location's country code
                        // against each country's Code, trimmed and ignoring case; countryName is
                        // null when nothing matches.
                        var countryName = countries.FirstOrDefault(x => string.Equals(x.Code?.Trim(), location.Country?.Trim(), StringComparison.InvariantCultureIgnoreCase))?.Name;
                        var companySite = BuildCompanySite(location, countryName, connectWiseCompany, connectWiseCountries, connectWiseStates);
                        // When the built site counts as empty and the location has a country, the
                        // location is skipped with a report item saying its country could not be
                        // matched in ConnectWise.
                        if (IsCompanySiteEmpty(companySite))
                        {
                            if (!string.IsNullOrWhiteSpace(location.Country))
                            {
                                _taskManager.WriteWarning($"Skipping location id: '{location.Id}'. Name: '{location.LocationName}'. Country '{location.Country}' not found in ConnectWise.");
                                result.Add(new ConnectWiseSyncContactsReportDataItem
                                {
                                    Type = ConnectWiseSyncContactsReportDataItemType.Location,
                                    Action = ConnectWiseSyncContactsReportDataItemAction.Create,
                                    SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                                    DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                                    Identifier = location.LocationName,
                                    ErrorMessage = $"Country '{countryName ?? location.Country}' (code: '{location.Country}') could not be matched in ConnectWise. Please add this country in ConnectWise or update the country at CYNEDEX."
                                });
                                continue;
                            }
                            // A location with no country is not skipped: its empty site is still
                            // created, with AddressLine1 set to a single space.
                            companySite.AddressLine1 = " ";
                        }
                        // In live mode a successful creation adds no report item, only a mapping.
                        // In test mode nothing is sent or stored, and a Create item with an empty
                        // ErrorMessage is reported instead.
                        if (!testMode)
                        {
                            var companySiteId = connectWiseApiClient.CreateCompanySite(companySite);
                            // The mapping stores the site id returned by CreateCompanySite, and
                            // MostRecentUpdateDateUtc is set 10 seconds after the current UTC
                            // time.
                            await _connectWiseController.Value.AddConnectWiseOrganizationLocation(new ConnectWiseOrganizationLocation
                            {
                                ItemId = orgId,
                                OrganizationLocationId = location.Id,
                                CompanySiteId = companySiteId,
                                MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(10)
                            });
                        }
                        else
                        {
                            result.Add(new ConnectWiseSyncContactsReportDataItem
                            {
                                Type = ConnectWiseSyncContactsReportDataItemType.Location,
                                Action = ConnectWiseSyncContactsReportDataItemAction.Create,
                                SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                                DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                                Identifier = location.LocationName,
                                ErrorMessage = string.Empty
                            });
                        }
                    }
                    catch (ApiException a)
                    {
                        // ApiException must be caught before the general Exception clause, because
                        // C# rejects a catch that follows a broader one. This order lets
                        // ParseConnectWiseApiException build the report message.
                        _taskManager.WriteWarning($"Error on sync location with id: '{location.Id}'. Name: '{location.LocationName}'. Exception:'{a}'.");
                        result.Add(new ConnectWiseSyncContactsReportDataItem
                        {
                            Type = ConnectWiseSyncContactsReportDataItemType.Location,
                            Action = ConnectWiseSyncContactsReportDataItemAction.Create,
                            SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                            DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                            Identifier = location.LocationName,
                            ErrorMessage = ParseConnectWiseApiException(a)
                        });
                    }
                    catch (Exception e)
                    {
                        // Any other failure for this location is reported with the exception's
                        // Message, and the loop continues with the next location.
                        _taskManager.WriteWarning($"Error on sync location with id: '{location.Id}'. Name: '{location.LocationName}'. Exception:'{e}'.");
                        result.Add(new ConnectWiseSyncContactsReportDataItem
                        {
                            Type = ConnectWiseSyncContactsReportDataItemType.Location,
                            Action = ConnectWiseSyncContactsReportDataItemAction.Create,
                            SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                            DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                            Identifier = location.LocationName,
                            ErrorMessage = e.Message
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the per-location handling, such as while enumerating
                // the input; the items already collected are returned.
                _taskManager.WriteError(e, "Error on sync of new organization locations to ConnectWise.");
            }
            return result;
        }

    }
}
