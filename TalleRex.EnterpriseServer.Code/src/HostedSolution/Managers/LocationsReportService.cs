/*
 * Builds an Excel workbook of an organization's locations. One query projects each location with
 * its manager's decrypted display name and its account count. The provider then fills in address
 * and city for each location. A synthetic "No Location" row is appended, counting accounts of the
 * listed types that have no location. The rows, in that order, become one sheet of nine columns,
 * returned as bytes, and all database work shares one context created per call.
 */
using TalleRex.EnterpriseServer.Code.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Reports;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.HostedSolution.Models;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Managers
{
    public class LocationsReportService : ILocationsReportService
    {
        private readonly IOrganizationController _organizationController;
        private readonly IDbContextFactory _dbContextFactory;

        public LocationsReportService(IOrganizationController organizationController, IDbContextFactory dbContextFactory)
        {
            _organizationController = organizationController;
            _dbContextFactory = dbContextFactory;
        }

        public async Task<byte[]> GetLocationsReportExcelData(int itemId)
        {
            // Every query below, including the "No Location" count, runs on this one context,
            // which is disposed when the method returns.
            await using var context = _dbContextFactory.Create();
            // Nothing runs yet. Each location's user count is a subquery on ExchangeAccounts by
            // OrganizationLocationId alone, with no account-type or ItemId filter, unlike the "No
            // Location" count.
            var locationsEntity = context.OrganizationLocations
                .Where(x => x.ItemId == itemId)
                .Select(l => new OrganizationLocationExt()
                {
                    // The manager is the ExchangeAccounts row ManagerAccountId names; accounts belong to the
                    // location through ExchangeAccounts.OrganizationLocationId (TalleRex.EnterpriseServer.DataBase columns; no navigations).
                    DefaultManager = context.ExchangeAccounts.Where(a => a.AccountID == l.ManagerAccountId)
                        .Select(a => EnterpriseServerContext.CYNEDEXDecryptString(a.DisplayName)).FirstOrDefault(),
                    LocationName = l.LocationName,
                    OrganizationUsersCount = context.ExchangeAccounts.Count(u => u.OrganizationLocationId == l.Id),
                    Id = l.Id,
                    ItemId = l.ItemId,
                    LocationId = l.LocationId,
                    LocationCode = l.LocationCode,
                    WebsiteUrl = l.WebsiteUrl,
                });
            // The deferred query is materialized by ToList inside the delegate handed to
            // OpenCryptoKey, so the projection and its CYNEDEXDecryptString call run during that
            // call.
            var rows = context.OpenCryptoKey(() => locationsEntity.ToList());
            // Address and city come from the provider (IOrganization.GetLocationSettings, as the Office 365 sync
            // reads them), one call per location; the provider's location has no state or phone, so those stay null.
            var org = rows.Count > 0 ? _organizationController.GetOrganization(itemId, false) : null;
            var proxy = org != null ? _organizationController.GetOrganizationProxy(org.ServiceId) : null;
            var locations = rows.Select(l =>
                {
                    // A row with a null or empty LocationId, or no proxy, gets null Address and
                    // City instead of a provider call.
                    var providerLocation = proxy != null && !string.IsNullOrEmpty(l.LocationId)
                        ? proxy.GetLocationSettings(org.OrganizationId, l.LocationId)
                        : null;
                    l.Address = providerLocation?.Address;
                    l.City = providerLocation?.City;
                    return l;
                }).ToList();
            // This synthetic row has Id 0 and no LocationId. Its count covers only accounts of
            // this ItemId whose OrganizationLocationId is 0 or null and whose type is one of the
            // eight listed. Address, City, State and PhoneNumber stay null.
            var notJoinedUsers = new OrganizationLocationExt
            {
                DefaultManager = string.Empty,
                LocationName = "No Location",
                OrganizationUsersCount = context.ExchangeAccounts
                    .Count(u => u.ItemID == itemId 
                                // The account types of another generation, by TalleRex.Providers.Base number: User, Room, Equipment,
                                // SharedMailbox, RemoteUserMailbox (OnlineMailbox), DistributionList, Contact
                                // (ExternalContact has none of its own), Group (Microsoft365Group).
                                && (u.AccountType == (int)ExchangeAccountType.User
                                    || u.AccountType == (int)ExchangeAccountType.Room
                                    || u.AccountType == (int)ExchangeAccountType.Equipment
                                    || u.AccountType == (int)ExchangeAccountType.SharedMailbox
                                    || u.AccountType == (int)ExchangeAccountType.OnlineMailbox
                                    || u.AccountType == (int)ExchangeAccountType.DistributionList
                                    || u.AccountType == (int)ExchangeAccountType.Contact
                                    || u.AccountType == (int)ExchangeAccountType.Group)
                                && (u.OrganizationLocationId == 0 || u.OrganizationLocationId == null)),
                Id = 0,
                ItemId = itemId,
                LocationCode = string.Empty,
                WebsiteUrl = string.Empty
            };
            // It is added after the provider pass, so it is always the last row and never triggers
            // GetLocationSettings.
            locations.Add(notJoinedUsers);

            return ExportToExcel(locations.ToArray());
        }

        /// <summary>
        /// Wraps the columns in a single sheet named "OrganizationLocations" and returns the
        /// generator's output as a byte array.
        /// </summary>
        private byte[] ExportToExcel(OrganizationLocationExt[] locations)
        {
            var excel = new ExcelReportGenerator(new List<ExcelSheetReportData>
            {
                new ()
                {
                    Name = "OrganizationLocations",
                    Columns = GenerateExcelSheet(locations)
                }
            });
            return excel.Generate().ToArray();
        }
        /// <summary>
        /// Fills nine parallel columns in one pass, so index i of every column's Values belongs to
        /// locations[i]. For example, two locations plus the "No Location" row give three values
        /// per column. Null fields are added as null values.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GenerateExcelSheet(OrganizationLocationExt[] locations)
        {
            var location = new ExcelSheetColumn { Name = "Location Name", Width = 40, Values = new List<string>() };
            var locationCode = new ExcelSheetColumn { Name = "Location Code", Width = 10, Values = new List<string>() };
            var websiteUrl = new ExcelSheetColumn { Name = "Website URL", Width = 30, Values = new List<string>() };
            var defaultManager = new ExcelSheetColumn { Name = "Location Default Manager", Width = 40, Values = new List<string>() };
            var address = new ExcelSheetColumn { Name = "Address", Width = 30, Values = new List<string>() };
            var city = new ExcelSheetColumn { Name = "City", Width = 20, Values = new List<string>() };
            var state = new ExcelSheetColumn { Name = "State/Province", Width = 20, Values = new List<string>() };
            var phoneNumber = new ExcelSheetColumn { Name = "Phone Number", Width = 20, Values = new List<string>() };
            var userCount = new ExcelSheetColumn { Name = "Number of users", Width = 20, Values = new List<string>() };
            
            foreach (var l in locations)
            {
                location.Values.Add(l.LocationName);
                locationCode.Values.Add(l.LocationCode);
                websiteUrl.Values.Add(l.WebsiteUrl);
                defaultManager.Values.Add(l.DefaultManager);
                address.Values.Add(l.Address);
                city.Values.Add(l.City);
                state.Values.Add(l.State);
                phoneNumber.Values.Add(l.PhoneNumber);
                // The count is the only column whose value is prefixed with
                // ExcelReportGenerator.RightAlign.
                userCount.Values.Add($"{ExcelReportGenerator.RightAlign}{l.OrganizationUsersCount}");
            }

            // The order of this list is the order in which the columns are handed to the sheet.
            return new List<ExcelSheetColumn> { location, locationCode, websiteUrl, defaultManager, address, city, state, phoneNumber, userCount };
        }
    }
}
