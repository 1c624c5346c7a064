/*
 * Describes one mapping row: for item ItemId, the mapping type and field type pick what is
 * translated, and FromValue is mapped to ToValue.
 */
using TalleRex.EnterpriseServer.Base.ManageEngine.Mapping;

namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
	public class ManageEngineSdpConnectWiseMapping
	{
		public int Id { get; set; }

		public int ItemId { get; set; }

		public ManageEngineSdpMappingType MappingType { get; set; }

		public ManageEngineSdpMappingFieldType FieldType { get; set; }

		public string FromValue { get; set; }

		public string ToValue { get; set; }
	}
}
