/*
 * A serializable command record for a device and device user, whose content is masked through
 * ISecretMaskable.
 */
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
	[Serializable]
	public class DeviceCommandInfo : ISecretMaskable
	{
		public int ID { get; set; }

		public int DeviceId { get; set; }

		public int DeviceUserId { get; set; }

		public string CommandType { get; set; }

		public string SerializedContent { get; set; }

		/// <summary>
		/// Only SerializedContent goes through SecretMask.StripJson; any other property's value
		/// comes back unchanged.
		/// </summary>
		public string MaskSecret(string propertyName, string value)
		{
			return propertyName == nameof(SerializedContent)
				? SecretMask.StripJson(value)
				: value;
		}
	}
}
