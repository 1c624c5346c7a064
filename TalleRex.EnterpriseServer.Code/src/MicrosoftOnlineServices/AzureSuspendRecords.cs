/*
 * Keeps an AzureSuspendRecord per organization in its "AzureSuspendRecord" setting. The record
 * holds the suspended plan id and the ids of the entitlements the suspend disabled. Changes are
 * made by reading the record, applying a change and writing the whole record back through the data
 * provider.
 */
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

/// <summary>
/// Records the Azure plan suspend state per organization as an organization setting, written
/// directly through the data provider.
/// </summary>
internal static class AzureSuspendRecords
{
    public static AzureSuspendRecord Read(IOrganizationController organizations, int itemId)
    {
        // A missing setting yields an empty record, so callers never receive null.
        return organizations.GetOrganizationSettings<AzureSuspendRecord>(itemId, "AzureSuspendRecord") ?? new AzureSuspendRecord();
    }

    public static bool HasDisabledEntitlements(IOrganizationController organizations, int itemId)
    {
        var ids = Read(organizations, itemId).DisabledEntitlementIds;

        // Both a null array and an empty array count as "nothing disabled".
        return ids is { Length: > 0 };
    }

    public static void AddDisabled(IOrganizationController organizations, IDataProvider data, int itemId, string azurePlanId, string entitlementId)
    {
        Update(organizations, data, itemId, record =>
        {
            record.AzurePlanId = azurePlanId;
            // Union with a case-insensitive comparer drops duplicates, so adding "a1" to ["A1"]
            // leaves ["A1"]. The plan id is overwritten on every add.
            record.DisabledEntitlementIds = (record.DisabledEntitlementIds ?? []).Union([entitlementId], StringComparer.OrdinalIgnoreCase).ToArray();
        });
    }

    public static void RemoveDisabled(IOrganizationController organizations, IDataProvider data, int itemId, string[] entitlementIds)
    {
        Update(organizations, data, itemId, record =>
        {
            // Except also removes duplicates and ignores case, so ["A","B"] minus ["b"] leaves
            // ["A"].
            var remaining = (record.DisabledEntitlementIds ?? []).Except(entitlementIds, StringComparer.OrdinalIgnoreCase).ToArray();

            // An emptied list is stored as null and the plan id is cleared, so an empty record
            // reads the same as no suspend.
            record.DisabledEntitlementIds = remaining.Length == 0 ? null : remaining;

            if (remaining.Length == 0)
                record.AzurePlanId = null;
        });
    }

    public static bool Clear(IOrganizationController organizations, IDataProvider data, int itemId)
    {
        // Nothing is written when there is nothing to clear. In that case a leftover plan id stays
        // as it is.
        if (!HasDisabledEntitlements(organizations, itemId))
            return false;

        Update(organizations, data, itemId, record =>
        {
            record.AzurePlanId = null;
            record.DisabledEntitlementIds = null;
        });

        return true;
    }

    private static void Update(IOrganizationController organizations, IDataProvider data, int itemId, Action<AzureSuspendRecord> change)
    {
        var record = Read(organizations, itemId);

        change(record);

        // The whole record is serialized and replaces the stored setting.
        data.UpdateOrganizationSettings(itemId, "AzureSuspendRecord", ObjectUtils.Serialize(record));
    }
}
