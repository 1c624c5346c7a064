using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The device map's tables (WindowsAgentController.GetDevicesOnMapByFilter; TalleRex.EnterpriseServer.DataBase Migration5051).
    public partial class EnterpriseServerContext
    {
        public DbSet<DeviceLastStatesEntity> DeviceLastStates { get; set; }
        public DbSet<DeviceHardwaresEntity> DeviceHardwares { get; set; }
        public DbSet<DevicePluginsEntity> DevicePlugins { get; set; }
        public DbSet<PluginsEntity> Plugins { get; set; }
    }
}
