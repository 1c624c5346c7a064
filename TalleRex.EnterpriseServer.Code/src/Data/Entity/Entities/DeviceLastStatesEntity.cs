using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>A device's last reported position and climate reading (table DeviceLastStates, TalleRex.EnterpriseServer.DataBase Migration5051).</summary>
    public class DeviceLastStatesEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceId { get; set; }
        [Column(TypeName = "decimal(9, 6)")]
        public decimal? Lat { get; set; }
        [Column(TypeName = "decimal(9, 6)")]
        public decimal? Lon { get; set; }
        public double? TemperatureC { get; set; }
        public double? HumidityPercent { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>A device's disk space as one hardware reading reported it (table DeviceHardwares); Success marks a complete reading.</summary>
    public class DeviceHardwaresEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public bool Success { get; set; }
        public long? FreeDriveSpace { get; set; }
        public long? TotalDriveSpace { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>A monitoring plug-in (table Plugins).</summary>
    public class PluginsEntity
    {
        [Key]
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A plug-in a device runs (table DevicePlugins).</summary>
    [global::Microsoft.EntityFrameworkCore.PrimaryKey(nameof(DeviceId), nameof(PluginId))]
    public class DevicePluginsEntity
    {
        public int DeviceId { get; set; }
        public string PluginId { get; set; }
        [ForeignKey(nameof(PluginId))]
        public PluginsEntity Plugin { get; set; }
    }
}
