using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.Servers
{
    // The geolocation lookup in the form WindowsAgentController.DeviceInfoUpdates calls it.
    public partial interface IServerController
    {
        IpGeolocationDataDbModel GetIpGeolocation(string ipAddress, int organizationItemId);
    }

    public partial class ServerController
    {
        /// <summary>The address's location for the organization, refreshed as the policy's day count says (the API must be on).</summary>
        public IpGeolocationDataDbModel GetIpGeolocation(string ipAddress, int organizationItemId)
            => GetIpGeolocation(ipAddress, false, GetNumberOfDaysBetweenIpGeolocationDataRefresh(), organizationItemId);
    }
}
