using System;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: user counts, property values and note logging.
public partial class OrganizationController
{
    // The enabled state is the directory's (OrganizationUser.Disabled from GetAllUsersGeneralSettingsWithExtraData);
    // the stored accounts carry none.
    public Task<int> GetOrganizationActiveUsersCountAsync(int itemId)
    {
        return Task.Run(() => GetAllUsersGeneralSettingsWithExtraData(itemId).Count(u => !u.Disabled));
    }

    // As GetOrganizationActiveUsersCountAsync.
    public Task<int> GetOrganizationDisabledUsersCountAsync(int itemId)
    {
        return Task.Run(() => GetAllUsersGeneralSettingsWithExtraData(itemId).Count(u => u.Disabled));
    }

    // Values as a flat array for the property named by the caller: the distinct,
    // non-empty values of that OrganizationUser property over the organization's users as the directory gives them.
    public string[] GetPropertyValuesForAllUsersInOrganization(int orgItemId, string propertyName)
    {
        var property = typeof(OrganizationUser).GetProperty(propertyName ?? string.Empty)
            ?? throw new ArgumentException("Unknown user property: " + propertyName, nameof(propertyName));
        return GetAllUsersGeneralSettingsWithExtraData(orgItemId)
            .Select(u => Convert.ToString(property.GetValue(u), CultureInfo.InvariantCulture))
            .Where(v => !string.IsNullOrWhiteSpace(v))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(v => v, StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    // Writes to the object audit log (ObjectAuditLogObjectType.User by account id, as ConnectorAccessGroupService logs);
    // the note's id names it and its initial content is the logged payload.
    public void SetUserNoteLogging(int orgItemId, int accountId, int noteId, ObjectAuditLogActionType actionType, string initialContent)
    {
        _objectAuditLogController.Value.Log(ObjectAuditLogObjectType.User, accountId.ToString(CultureInfo.InvariantCulture), actionType,
            $"User note {noteId.ToString(CultureInfo.InvariantCulture)}: {actionType}", initialContent);
    }
}
