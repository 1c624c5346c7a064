using TalleRex.Desktop.Agent.Common.Service.Setting;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Numeric values are explicit, so reordering members does not change their meaning.
    /// </summary>
    internal enum RollbackDeviceState
    {
        DestinationTenantEntraUserLoggedIn = 0,      // Workplace joined to destination tenant + user logged in
        DestinationTenantEntraUserNotLoggedIn = 1,       // Workplace joined to destination tenant + user not logged in
        Workgroup = 2,                    // Workgroup
        SourceOrOtherTenant = 3           // Workplace joined to source/other tenant
    }
}
