using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: user list files (Excel, as GenerateSecurityGroupReport builds
// its sheet) and account-name forms.
public partial class OrganizationController
{
    // The stored users (GetOrganizationAllUsersOptimized) and the directory's enabled state; one row per user.
    public Task<byte[]> GetUsersListFile(int itemId)
    {
        return Task.Run(() => UsersListFile(itemId, "GET_USERS_LIST_FILE", "Users", GetAllUsersGeneralSettingsWithExtraData(itemId)));
    }

    // GetOrganizationPasswordNeverExpiresAccounts' logon names matched to the stored users.
    public byte[] GetUsersPasswordNeverExpiresListFile(int itemId)
    {
        var names = new HashSet<string>(GetOrganizationPasswordNeverExpiresAccounts(itemId), StringComparer.OrdinalIgnoreCase);
        var users = GetOrganizationAllUsersOptimized(itemId).Where(u => names.Contains(GetAccountName(string.IsNullOrEmpty(u.SamAccountName) ? u.AccountName : u.SamAccountName)));
        return UsersListFile(itemId, "GET_USERS_PASSWORD_NEVER_EXPIRES_LIST_FILE", "Password never expires", users);
    }

    private byte[] UsersListFile(int itemId, string taskName, string sheetName, IEnumerable<OrganizationUser> users)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, taskName, itemId))
        {
            try
            {
                var columnNames = new[] { "Display Name", "Account", "User Principal Name", "E-mail", "Disabled" };
                var columns = columnNames.Select(n => new Reports.ExcelSheetColumn { Name = n, Width = 40 }).ToList();
                foreach (var user in users.OrderBy(u => u.DisplayName, StringComparer.OrdinalIgnoreCase))
                    AddReportRow(columns, user.DisplayName, user.AccountName, user.UserPrincipalName, user.PrimaryEmailAddress, user.Disabled ? "Yes" : "No");
                var generator = new Reports.ExcelReportGenerator(new[] { new Reports.ExcelSheetReportData { Name = sheetName, Columns = columns } });
                return generator.Generate().ToArray();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return null;
            }
        }
    }

    // The user principal name where there is one, else the account name.
    public string GetAccountNamePreferUpn(string accountName, string userPrincipalName)
    {
        return !string.IsNullOrEmpty(userPrincipalName) ? userPrincipalName : accountName;
    }
}
