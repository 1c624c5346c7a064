/*
 * Keeps organization locations and ConnectWise company sites in step for one organization. The
 * add-new method creates a local location and a stored link for each ConnectWise site, optionally
 * only for sites with active contacts. The two existing-pair methods pair locations with sites,
 * either by trimmed name or through stored link records, and pass each pair to
 * SyncOrganizationLocationCynedexAndConnectWise. That method picks a direction by comparing both
 * last-updated stamps with the link's MostRecentUpdateDateUtc, writes the older side, then creates
 * or refreshes the link. In test mode nothing is written, and report items describe what would
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using Country = TalleRex.EnterpriseServer.Base.RegionalData.Country;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
{
    /// <summary>
    /// Sync of new company sites from ConnectWise.
    /// </summary>
    private async Task<
        IEnumerable<ConnectWiseSyncContactsReportDataItem>> SyncCompanySitesAddNewFromConnectWise(
            int orgId,
            IEnumerable<ConnectWiseApiCompanySite> companySites,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseApiCompany,
            IEnumerable<Country> countries,
            bool testMode,
            bool addNewSitesFromCwWithActiveContactOnly)
    {
        _taskManager.Write(@"Start sync of new company sites from ConnectWise.");

        // Collects the report items. The list is returned even when the outer catch fires, so a
        // failure partway through still returns the items gathered up to that point.
        List<ConnectWiseSyncContactsReportDataItem> connectWiseSyncContactsUpdateDataItems = new List<ConnectWiseSyncContactsReportDataItem>();
        try
        {
            // The null-conditional with ?? 0 logs zero for a null sequence instead of throwing;
            // the null case is then handled by the check below.
            _taskManager.Write($"Total company sites count:{companySites?.Count() ?? 0}");

            // A null or empty site list returns the empty list with no API calls and no writes.
            if (companySites == null || !companySites.Any())
                return connectWiseSyncContactsUpdateDataItems;

            foreach (ConnectWiseApiCompanySite companySite in companySites)
            {
                // Each site has its own try block, so a failure on one site only adds an error
                // item and the loop moves on to the next site.
                try
                {
                    // With the flag set, each site costs one extra ConnectWise call. Sites without
                    // an active contact are skipped with a log line only and produce no report
                    // item, in test mode as well.
                    if (addNewSitesFromCwWithActiveContactOnly)
                    {
                        bool companyActiveContactsExistsBySite = connectWiseApiClient.GetCompanyActiveContactsExistsBySite(
                            connectWiseApiCompany.Identifier, companySite.Id);

                        if (!companyActiveContactsExistsBySite)
                        {
                            _taskManager.Write(
                                $"Company site: {companySite.Name}. Doesn't have active contacts. Site Id: {companySite.Id}.");
                            //skip location creation if there is no active contact in CW for the site
                            continue;
                        }
                    }

                    // The location is built before the test-mode branch, so an exception while
                    // building it is reported as a Create error even in test mode.
                    OrganizationLocation newLocation = BuildOrganizationLocation(orgId, companySite, countries);

                    if (!testMode)
                    {
                        int organizationLocationId = _organizationController.Value.AddOrganizationLocation(orgId, newLocation);

                        // AddOrganizationLocation returns the new id, and a value of zero or below
                        // is taken as an error code. For example, -1 is reported as "Error code:
                        // -1.", and no link record is written for that site.
                        if (organizationLocationId <= 0)
                        {
                            //error
                            connectWiseSyncContactsUpdateDataItems.Add(new()
                            {
                                Type = ConnectWiseSyncContactsReportDataItemType.Location,
                                Action = ConnectWiseSyncContactsReportDataItemAction.Create,
                                SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                                DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                                Identifier = companySite.Name,
                                ErrorMessage = $"Error code: {organizationLocationId}."
                            });
                            continue;
                        }

                        // Links the new location id to the site id. The stamp is set ten seconds
                        // ahead of now, so edits stamped before it, including this add, compare as
                        // older on a later run, and
                        // GetOrganizationLocationSourceApplicationForUpdate then returns null. A
                        // successful add adds no report item.
                        await _connectWiseController.Value.AddConnectWiseOrganizationLocation(
                            new ConnectWiseOrganizationLocation
                            {
                                ItemId = orgId,
                                OrganizationLocationId = organizationLocationId,
                                CompanySiteId = companySite.Id,
                                MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(10)
                            });
                    }
                    else
                    {
                        // In test mode each site that passes the contact filter yields a Create
                        // item with an empty error, which lists the locations a real run would
                        // add.
                        connectWiseSyncContactsUpdateDataItems.Add(new()
                        {
                            Type = ConnectWiseSyncContactsReportDataItemType.Location,
                            Action = ConnectWiseSyncContactsReportDataItemAction.Create,
                            SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                            DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                            Identifier = companySite.Name,
                            ErrorMessage = string.Empty
                        });
                    }
                }
                catch (ApiException apiEx)
                {
                    // ApiException is caught before the general handler so its text goes through
                    // ParseConnectWiseApiException. Both handlers record a Create item carrying
                    // the error and let the loop continue.
                    _taskManager.WriteWarning(
                        $"Error on sync company site with id: '{companySite.Id}'. Name: '{companySite.Name}'. Exception:'{apiEx}'.");
                    connectWiseSyncContactsUpdateDataItems.Add(new ConnectWiseSyncContactsReportDataItem
                    {
                        Type = ConnectWiseSyncContactsReportDataItemType.Location,
                        Action = ConnectWiseSyncContactsReportDataItemAction.Create,
                        SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                        DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                        Identifier = companySite.Name,
                        ErrorMessage = ParseConnectWiseApiException(apiEx)
                    });
                }
                catch (Exception e)
                {
                    _taskManager.WriteWarning(
                        $"Error on sync company site with id: '{companySite.Id}'. Name: '{companySite.Name}'. Exception:'{e}'.");
                    connectWiseSyncContactsUpdateDataItems.Add(new ConnectWiseSyncContactsReportDataItem
                    {
                        Type = ConnectWiseSyncContactsReportDataItemType.Location,
                        Action = ConnectWiseSyncContactsReportDataItemAction.Create,
                        SourceApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise,
                        DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex,
                        Identifier = companySite.Name,
                        ErrorMessage = e.Message
                    });
                }
            }
        }
        catch (Exception ex)
        {
            // Reached only by exceptions outside the per-site try, such as a failure while
            // enumerating companySites. The items already collected are still returned.
            _taskManager.WriteError(ex, @"Error on sync of new company sites from ConnectWise.");
        }

        return connectWiseSyncContactsUpdateDataItems;
    }

    /// <summary>
    /// Sync organization locations beetwen Cynedex and ConnectWise by location name.
    /// </summary>
    private async Task<
        IEnumerable<ConnectWiseSyncContactsReportDataItem>> SyncOrganizationLocationsCynedexAndConnectWiseByLocationName(
            int orgId,
            IEnumerable<OrganizationLocation> locations,
            IEnumerable<ConnectWiseApiCompanySite> companySites,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            IEnumerable<ConnectWiseApiCompanyCountry> connectWiseCountries,
            IEnumerable<ConnectWiseApiCompanyState> connectWiseStates,
            IEnumerable<Country> countries,
            bool testMode)
    {
        _taskManager.Write(@"Start sync of existing organization locations and company sites by location name.");

        List<ConnectWiseSyncContactsReportDataItem> connectWiseSyncContactsUpdateDataItems = new List<ConnectWiseSyncContactsReportDataItem>();
        try
        {
            _taskManager.Write($"Organization locations count:{locations.Count()}");

            if (locations == null || !locations.Any())
                return connectWiseSyncContactsUpdateDataItems;

            foreach (OrganizationLocation location in locations)
            {
                // Pairs by name after trimming both sides, comparing case-insensitively under the
                // current culture. For example, " Main Office" matches "main office". When several
                // sites share a name, the first one in the sequence is used.
                ConnectWiseApiCompanySite connectWiseCompanySite =
                    companySites.FirstOrDefault(x =>
                        string.Equals(x.Name.Trim(), location.LocationName.Trim(),
                            StringComparison.CurrentCultureIgnoreCase));

                if (connectWiseCompanySite == null)
                {
                    // A location with no matching site gets a warning only; it adds no report item
                    // and nothing is created in ConnectWise.
                    _taskManager.WriteWarning("Cannot find related company site by organization location name: " + location.LocationName + ".");
                    continue;
                }

                // No link record is passed here, so the pair sync treats the pair as never synced.
                // The location then becomes the source whenever at least one stamp exists, and a
                // new link is written afterwards.
                ConnectWiseSyncContactsReportDataItem connectWiseSyncContactsUpdateDataItem = await SyncOrganizationLocationCynedexAndConnectWise(
                    orgId,
                    location,
                    connectWiseCompanySite,
                    null,
                    connectWiseApiClient,
                    connectWiseCompany,
                    connectWiseCountries,
                    connectWiseStates,
                    countries,
                    testMode);

                // A null result means either no update was needed or a real-mode update succeeded.
                // Only errors and test-mode items reach the report.
                if (connectWiseSyncContactsUpdateDataItem != null)
                    connectWiseSyncContactsUpdateDataItems.Add(connectWiseSyncContactsUpdateDataItem);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, @"Error on sync of existing organization locations and company sites by location name.");
        }

        return connectWiseSyncContactsUpdateDataItems;
    }

    /// <summary>
    /// Sync organization locations beetwen Cynedex and ConnectWise by ids.
    /// </summary>
    private async Task<
        IEnumerable<ConnectWiseSyncContactsReportDataItem>> SyncOrganizationLocationsCynedexAndConnectWiseByIds(
            int orgId,
            IEnumerable<ConnectWiseOrganizationLocation> connectWiseOrganizationLocationsToUpdate,
            IEnumerable<OrganizationLocation> locations,
            IEnumerable<ConnectWiseApiCompanySite> companySites,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            IEnumerable<ConnectWiseApiCompanyCountry> connectWiseCountries,
            IEnumerable<ConnectWiseApiCompanyState> connectWiseStates,
            IEnumerable<Country> countries,
            bool testMode)
    {
        _taskManager.Write(@"Start sync of existing organization locations and company sites by ids.");

        List<ConnectWiseSyncContactsReportDataItem> connectWiseSyncContactsUpdateDataItems = new List<ConnectWiseSyncContactsReportDataItem>();

        try
        {
            // The link records drive this pass, and each one names one location id and one site
            // id.
            _taskManager.Write($"ConnectWise Organization Locations count:{connectWiseOrganizationLocationsToUpdate.Count()}");

            if (connectWiseOrganizationLocationsToUpdate == null || !connectWiseOrganizationLocationsToUpdate.Any())
                return connectWiseSyncContactsUpdateDataItems;

            foreach (ConnectWiseOrganizationLocation connectWiseOrganizationLocation in connectWiseOrganizationLocationsToUpdate)
            {
                // Links whose location or site can no longer be found are skipped with a warning.
                // The stale link stays as it is and is not reported.
                OrganizationLocation location = locations.FirstOrDefault(l => l.Id == connectWiseOrganizationLocation.OrganizationLocationId);

                if (location == null)
                {
                    _taskManager.WriteWarning($"Cannot find related organization location by id: {connectWiseOrganizationLocation.OrganizationLocationId}.");
                    continue;
                }

                ConnectWiseApiCompanySite connectWiseCompanySite = companySites.FirstOrDefault(s => s.Id == connectWiseOrganizationLocation.CompanySiteId);

                if (connectWiseCompanySite == null)
                {
                    _taskManager.WriteWarning($"Cannot find related company site by id: {connectWiseOrganizationLocation.CompanySiteId}.");
                    continue;
                }

                // The existing link is passed so its MostRecentUpdateDateUtc decides the direction
                // and is refreshed after the write.
                ConnectWiseSyncContactsReportDataItem connectWiseSyncContactsUpdateDataItem = await SyncOrganizationLocationCynedexAndConnectWise(
                    orgId,
                    location,
                    connectWiseCompanySite,
                    connectWiseOrganizationLocation,
                    connectWiseApiClient,
                    connectWiseCompany,
                    connectWiseCountries,
                    connectWiseStates,
                    countries,
                    testMode);

                if (connectWiseSyncContactsUpdateDataItem != null)
                    connectWiseSyncContactsUpdateDataItems.Add(connectWiseSyncContactsUpdateDataItem);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, @"Error on sync of existing organization locations and company sites by ids.");
        }

        return connectWiseSyncContactsUpdateDataItems;
    }

    /// <summary>
    /// Sync organization location beetwen Cynedex and ConnectWise.
    /// </summary>
    private async Task<
        ConnectWiseSyncContactsReportDataItem> SyncOrganizationLocationCynedexAndConnectWise(
            int orgId, 
            OrganizationLocation location,
            ConnectWiseApiCompanySite companySite,
            ConnectWiseOrganizationLocation connectWiseOrganizationLocation,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiCompany connectWiseCompany,
            IEnumerable<ConnectWiseApiCompanyCountry> connectWiseCountries,
            IEnumerable<ConnectWiseApiCompanyState> connectWiseStates,
            IEnumerable<Country> countries,
            bool testMode)
    {
        _taskManager.Write(
            $"Start check if updating required for location id '{location.Id}'. Name:'{location.LocationName}'.");

        // The item starts as an Update with an empty error. Source and destination are filled in
        // once the direction is known, and on success in real mode the whole item is dropped at
        // the end.
        ConnectWiseSyncContactsReportDataItem connectWiseSyncContactsUpdateDataItem = new()
        {
            Type = ConnectWiseSyncContactsReportDataItemType.Location,
            Action = ConnectWiseSyncContactsReportDataItemAction.Update,
            Identifier = location.LocationName,
            ErrorMessage = string.Empty
        };

        try
        {
            // The link stamp is null when no link was given, which is the name-matching path. The
            // other two stamps come from the location and the site.
            ConnectWiseSyncContactsReportDataItemApplication? sourceApplicationForUpdate =
                GetOrganizationLocationSourceApplicationForUpdate(
                    connectWiseOrganizationLocation?.MostRecentUpdateDateUtc, location.LastUpdated?.DateTime, companySite.LastUpdated?.DateTime);

            //no updates
            if (sourceApplicationForUpdate == null)
                return null;

            // The cast always has a value because null was already returned above.
            connectWiseSyncContactsUpdateDataItem.SourceApplication = (ConnectWiseSyncContactsReportDataItemApplication)sourceApplicationForUpdate;

            if (sourceApplicationForUpdate == ConnectWiseSyncContactsReportDataItemApplication.Cynedex)
            {
                // The location is newer, so its data overwrites the ConnectWise site.
                connectWiseSyncContactsUpdateDataItem.DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.ConnectWise;

                if (!testMode)
                {
                    // Looks up the country name for the location's country code in the local
                    // country list (trimmed, invariant, case-insensitive). BuildCompanySite uses
                    // the name as a fallback when ConnectWise has no matching code; it is null
                    // when the code is unknown.
                    string countryName = countries.FirstOrDefault(x =>
                        string.Equals(x.Code?.Trim(), location.Country?.Trim(), StringComparison.InvariantCultureIgnoreCase))?.Name;

                    ConnectWiseApiCompanySite updatedCompanySite = BuildCompanySite(
                        location,
                        countryName,
                        connectWiseCompany,
                        connectWiseCountries,
                        connectWiseStates);
                    // The built site has no id of its own, so the existing site id is copied onto
                    // it, and UpdateCompanySite then targets that site.
                    updatedCompanySite.Id = companySite.Id;

                    // An empty result with a country code on the location means the country could
                    // not be resolved. The item is returned with an error before UpdateCompanySite
                    // and before the link refresh, so the link stamp stays old and the pair is
                    // tried again on a later run.
                    if (IsCompanySiteEmpty(updatedCompanySite))
                    {
                        if (!string.IsNullOrWhiteSpace(location.Country))
                        {
                            connectWiseSyncContactsUpdateDataItem.ErrorMessage =
                                $"Country '{countryName ?? location.Country}' (code: '{location.Country}') could not be matched in ConnectWise. Please add this country in ConnectWise or update the country at CYNEDEX.";
                            return connectWiseSyncContactsUpdateDataItem;
                        }
                        // With no address data and no country code at all, AddressLine1 is set to
                        // a single space before the site is sent.
                        updatedCompanySite.AddressLine1 = " ";
                    }

                    connectWiseApiClient.UpdateCompanySite(updatedCompanySite);
                }
            }
            else
            {
                // ConnectWise is the source when its stamp is newer, when both are equal, or when
                // either stamp is null, and the local location is overwritten.
                connectWiseSyncContactsUpdateDataItem.DestinationApplication = ConnectWiseSyncContactsReportDataItemApplication.Cynedex;

                if (!testMode)
                {
                    // The site's fields are copied onto the existing location object, so its Id
                    // and any fields not listed keep their values in the update.
                    OrganizationLocation updatedLocation = BuildOrganizationLocation(orgId, companySite, countries);

                    location.ItemId = updatedLocation.ItemId;
                    location.LocationName = updatedLocation.LocationName;
                    location.Address = updatedLocation.Address;
                    location.Address2 = updatedLocation.Address2;
                    location.City = updatedLocation.City;
                    location.PhoneNumber = updatedLocation.PhoneNumber;
                    location.Fax = updatedLocation.Fax;
                    location.Zip = updatedLocation.Zip;
                    location.Country = updatedLocation.Country;
                    location.State = updatedLocation.State;

                    _organizationController.Value.UpdateOrganizationLocation(orgId, location, false);
                }
            }

            // After a write in either direction, the link stamp is set ten seconds ahead of now,
            // the same as in the add-new path.
            if (!testMode)
            {
                if (connectWiseOrganizationLocation == null)
                {
                    // The name-matching path has no link yet, so one is created for this pair.
                    connectWiseOrganizationLocation = new ConnectWiseOrganizationLocation
                    {
                        ItemId = orgId,
                        OrganizationLocationId = location.Id,
                        CompanySiteId = companySite.Id,
                        MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(10)
                    };
                    await _connectWiseController.Value.AddConnectWiseOrganizationLocation(connectWiseOrganizationLocation);
                }
                else
                {
                    connectWiseOrganizationLocation.MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(10);
                    // Refreshing the stamp makes both sides' current edits compare as older on the
                    // next run, which keeps the pair from being synced again until one side
                    // changes.
                    await _connectWiseController.Value.UpdateConnectWiseOrganizationLocation(connectWiseOrganizationLocation);
                }
            }
        }
        catch (ApiException apiEx)
        {
            _taskManager.WriteWarning($"Error on updating beetwen ConnectWise and Cynedex. " +
                                     $"Organization Location Id '{location.Id}'. Company Site Id '{companySite.Id}'. Exception:'{apiEx}'.");
            // ConnectWise API failures get a parsed message, and other exceptions keep their own
            // Message. In both cases the item is returned with its error.
            connectWiseSyncContactsUpdateDataItem.ErrorMessage = ParseConnectWiseApiException(apiEx);
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning($"Error on updating beetwen ConnectWise and Cynedex. " +
                                     $"Organization Location Id '{location.Id}'. Company Site Id '{companySite.Id}'. Exception:'{ex}'.");
            connectWiseSyncContactsUpdateDataItem.ErrorMessage = ex.Message;
        }

        // In real mode a successful sync returns null, so only failures are reported. In test mode
        // the item is kept and shows the planned direction with an empty error.
        if (!testMode && string.IsNullOrWhiteSpace(connectWiseSyncContactsUpdateDataItem.ErrorMessage))
            connectWiseSyncContactsUpdateDataItem = null;

        return connectWiseSyncContactsUpdateDataItem;
    }

    /// <summary>
    /// Return the application whose location data is used for the update, or null when no update is needed.
    /// </summary>
    private ConnectWiseSyncContactsReportDataItemApplication? GetOrganizationLocationSourceApplicationForUpdate(
        DateTime? mostRecentUpdateDateUtc,
        DateTime? organizationLocationLastUpdate,
        DateTime? companySiteLastUpdate)
    {
        // With neither stamp present no direction can be chosen, so the pair is skipped.
        if (organizationLocationLastUpdate == null && companySiteLastUpdate == null)
        {
            _taskManager.WriteWarning($"Last update dates don't exist for both applications.");
            return null;
        }

        // With no link stamp the local side always wins, whichever stamp is newer.
        if (mostRecentUpdateDateUtc == null)
            return ConnectWiseSyncContactsReportDataItemApplication.Cynedex;

        // These are lifted comparisons, so a null stamp makes its comparison false and this block
        // is skipped. Example: link 12:00:10, location 11:00, site 12:00 gives null. If the site
        // is stamped 12:05 instead, the code falls through, and 11:00 > 12:05 is false, so
        // ConnectWise is chosen.
        if (organizationLocationLastUpdate < mostRecentUpdateDateUtc &&
            companySiteLastUpdate < mostRecentUpdateDateUtc)
        {
            //everything is up to date in both applications
            _taskManager.Write(
                "Everything is up to date in both applications.");
            return null;
        }

        // A null stamp on either side makes > false, so ConnectWise is chosen. Equal stamps also
        // pick ConnectWise.
        return organizationLocationLastUpdate > companySiteLastUpdate
            ? ConnectWiseSyncContactsReportDataItemApplication.Cynedex
            : ConnectWiseSyncContactsReportDataItemApplication.ConnectWise;
    }

    /// <summary>
    /// Build ConnectWiseApiCompanySite from organization location.
    /// </summary>
    private static ConnectWiseApiCompanySite BuildCompanySite(
        OrganizationLocation location,
        string locationCountryName,
        ConnectWiseApiCompany connectWiseCompany,
        IEnumerable<ConnectWiseApiCompanyCountry> connectWiseCountries, 
        IEnumerable<ConnectWiseApiCompanyState> connectWiseStates)
    {
        // Copies the address, phone and fax fields as they are and takes CompanyId from the
        // company. Id is left unset for the caller to fill in.
        ConnectWiseApiCompanySite connectWiseSite = new()
        {
            CompanyId = connectWiseCompany.Id,
            Name = location.LocationName,
            AddressLine1 = location.Address,
            AddressLine2 = location.Address2,
            City = location.City,
            PhoneNumber = location.PhoneNumber,
            FaxNumber = location.Fax,
            Zip = location.Zip
        };

        // The country is matched first by code and then, if a name is known, by name. An unmatched
        // country leaves Country null, and the caller's empty-site check relies on that.
        if (!string.IsNullOrWhiteSpace(location.Country))
        {
            ConnectWiseApiCompanyCountry connectWiseSiteCountry = connectWiseCountries.FirstOrDefault(x =>
                string.Equals(x.CountryCode?.Trim(), location.Country?.Trim(), StringComparison.InvariantCultureIgnoreCase));

            if (connectWiseSiteCountry == null && !string.IsNullOrWhiteSpace(locationCountryName))
            {
                connectWiseSiteCountry = connectWiseCountries.FirstOrDefault(x =>
                    string.Equals(x.Name?.Trim(), locationCountryName?.Trim(), StringComparison.InvariantCultureIgnoreCase));
            }

            if (connectWiseSiteCountry != null)
            {
                connectWiseSite.Country = connectWiseSiteCountry;
            }
        }

        // A state is looked up only when a country was resolved, and only among that country's
        // states, by Identifier ignoring case. An unmatched state is left null without any error.
        if (!string.IsNullOrWhiteSpace(location.State) && connectWiseSite.Country != null)
        {
            ConnectWiseApiCompanyState connectWiseSiteState = connectWiseStates.FirstOrDefault(x =>
                x.Country?.Id == connectWiseSite.Country.Id &&
                string.Equals(x.Identifier?.Trim(), location.State?.Trim(), StringComparison.InvariantCultureIgnoreCase));

            if (connectWiseSiteState != null)
            {
                connectWiseSite.State = connectWiseSiteState;
            }
        }

        return connectWiseSite;
    }

    /// <summary>
    /// A site counts as empty when AddressLine1, AddressLine2, City and Zip are blank or whitespace
    /// and no country was resolved. Name, phone, fax and state are not checked.
    /// </summary>
    private static bool IsCompanySiteEmpty(ConnectWiseApiCompanySite site) =>
        string.IsNullOrWhiteSpace(site.AddressLine1) &&
        string.IsNullOrWhiteSpace(site.AddressLine2) &&
        string.IsNullOrWhiteSpace(site.City) &&
        string.IsNullOrWhiteSpace(site.Zip) &&
        site.Country == null;
}
