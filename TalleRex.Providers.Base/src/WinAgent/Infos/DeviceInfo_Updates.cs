/*
 * Sorts update records by category into nine lists as one kind of DeviceInfo_Data, covering
 * critical, definition, driver, feature pack, security, service pack, tool, rollup and general
 * updates.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
	[DataContract]
	[AutoDataContract]
	public class DeviceInfo_Updates : DeviceInfo_Data
	{
		[DataMember]
		public List<DeviceInfo_Update> CriticalUpdates { get; set; }

		[DataMember]
		public List<DeviceInfo_Update> DefinitionUpdates { get; set; }

		[DataMember]
		public List<DeviceInfo_Update> Drivers { get; set; }

		[DataMember]
		public List<DeviceInfo_Update> FeaturePacks { get; set; }

		[DataMember]
		public List<DeviceInfo_Update> SecurityUpdates { get; set; }

		[DataMember]
		public List<DeviceInfo_Update> ServicePacks { get; set; }

		[DataMember]
		public List<DeviceInfo_Update> Tools { get; set; }

		[DataMember]
		public List<DeviceInfo_Update> UpdateRollups { get; set; }

		[DataMember]
		public List<DeviceInfo_Update> Updates { get; set; }

		/// <summary>
		/// Each of the nine lists starts empty, so code can add to or count any category without a
		/// null check; all setters are public, though, so a list can still be replaced with null
		/// later.
		/// </summary>
		public DeviceInfo_Updates()
		{
			CriticalUpdates = new List<DeviceInfo_Update>();
			DefinitionUpdates = new List<DeviceInfo_Update>();
			Drivers = new List<DeviceInfo_Update>();
			FeaturePacks = new List<DeviceInfo_Update>();
			SecurityUpdates = new List<DeviceInfo_Update>();
			ServicePacks = new List<DeviceInfo_Update>();
			Tools = new List<DeviceInfo_Update>();
			UpdateRollups = new List<DeviceInfo_Update>();
			Updates = new List<DeviceInfo_Update>();
		}
	}
}
