using System;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: user counts, property values and note logging.
public partial class OrganizationController
{
    // Rests on: the enabled state is the directory's (OrganizationUser.Disabled from GetAllUsersGeneralSettingsWithExtraData);
    // the stored accounts carry none.
    public Task<int> GetOrganizationActiveUsersCountAsync(int itemId)
    {
        return Task.Run(() => GetAllUsersGeneralSettingsWithExtraData(itemId).Count(u => !u.Disabled));
    }

    // Rests on: as GetOrganizationActiveUsersCountAsync.
    public Task<int> GetOrganizationDisabledUsersCountAsync(int itemId)
    {
        return Task.Run(() => GetAllUsersGeneralSettingsWithExtraData(itemId).Count(u => u.Disabled));
    }

    // Rests on: the endpoint's comment (values as a flat array for the property named by the caller): the distinct,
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

    // Rests on: the object audit log (ObjectAuditLogObjectType.User by account id, as ConnectorAccessGroupService logs);
    // the note's id names it and its initial content is the logged payload.
    public void SetUserNoteLogging(int orgItemId, int accountId, int noteId, ObjectAuditLogActionType actionType, string initialContent)
    {
        _objectAuditLogController.Value.Log(ObjectAuditLogObjectType.User, accountId.ToString(CultureInfo.InvariantCulture), actionType,
            $"User note {noteId.ToString(CultureInfo.InvariantCulture)}: {actionType}", initialContent);
    }
}
