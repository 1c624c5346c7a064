using TalleRex.EnterpriseServer.Code.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Reports;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.HostedSolution.Models;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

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

        /// <summary>
        /// Builds a spreadsheet with one row per location of the organization item, followed by a
        /// "No Location" row.
        /// </summary>
        public async Task<byte[]> GetLocationsReportExcelData(int itemId)
        {
            await using var context = _dbContextFactory.Create();
            // This is only a query at this point; nothing runs against the database until ToList
            // inside OpenCryptoKey below.
            var locationsEntity = context.OrganizationLocations
                .Include(x => x.ManagerAccount)
                .Include(x => x.OrganizationUsers)
                .Where(x => x.ItemID == itemId)
                .Select(l => new OrganizationLocationExt()
                {
                    DefaultManager = EnterpriseServerContext.CYNEDEXDecryptString(l.ManagerAccount.DisplayName),
                    LocationName = l.LocationName,
                    OrganizationUsersCount = l.OrganizationUsers.Count(u => u.AccountType != ExchangeAccountType.NotExchangeAccountEnum),
                    Id = l.ID,
                    ItemId = l.ItemID,
                    LocationCode = l.LocationCode,
                    WebsiteUrl = l.WebsiteUrl,
                });
            // The query decrypts the manager name in SQL, so it must run while OpenCryptoKey holds
            // the key open; materializing it outside that call would not have the key.
            var locations = context.OpenCryptoKey(() => locationsEntity.ToList())
                .Select(l =>
                {
                    // Address, city, state and phone come from the provider per location, one call
                    // each; when it returns null those fields stay null and export as empty cells.
                    var providerLocation = _organizationController.GetOrganizationLocation(l.ItemId, l.Id);
                    l.Address = providerLocation?.Address;
                    l.City = providerLocation?.City;
                    l.State = providerLocation?.State;
                    l.PhoneNumber = providerLocation?.PhoneNumber;
                    return l;
                }).ToList();
            // Id 0 means this row does not refer to a stored location.
            var notJoinedUsers = new OrganizationLocationExt
            {
                DefaultManager = string.Empty,
                LocationName = "No Location",
                OrganizationUsersCount = context.ExchangeAccounts
                    .Count(u => u.ItemID == itemId 
                                && (u.AccountType == ExchangeAccountType.User 
                                    || u.AccountType == ExchangeAccountType.Room 
                                    || u.AccountType == ExchangeAccountType.Equipment 
                                    || u.AccountType == ExchangeAccountType.SharedMailbox 
                                    || u.AccountType == ExchangeAccountType.RemoteUserMailbox 
                                    || u.AccountType == ExchangeAccountType.DistributionList 
                                    || u.AccountType == ExchangeAccountType.ExternalContact 
                                    || u.AccountType == ExchangeAccountType.Contact 
                                    || u.AccountType == ExchangeAccountType.Group)
                                && (u.OrganizationLocationId == 0 || u.OrganizationLocationId == null)),
                Id = 0,
                ItemId = itemId,
                LocationCode = string.Empty,
                WebsiteUrl = string.Empty
            };
            // Added last so the "No Location" row always appears as the final spreadsheet row,
            // even when the organization has no locations.
            locations.Add(notJoinedUsers);

            return ExportToExcel(locations.ToArray());
        }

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
        /// Each column collects one value per location in the same order, so row i across all
        /// columns describes locations[i].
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
                // The RightAlign prefix tells ExcelReportGenerator to right-align the count cell.
                userCount.Values.Add($"{ExcelReportGenerator.RightAlign}{l.OrganizationUsersCount}");
            }

            // This list order sets the left-to-right column order in the sheet.
            return new List<ExcelSheetColumn> { location, locationCode, websiteUrl, defaultManager, address, city, state, phoneNumber, userCount };
        }
    }
}
