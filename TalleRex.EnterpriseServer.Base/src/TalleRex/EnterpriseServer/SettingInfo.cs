/*
 * Serializable setting record keyed by id and name, with nullable Value, Enabled, IntValue,
 * StringValue and BoolValue slots, so each can be left unset.
 */
using System;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer
{
	#region SettingInfo
	[Serializable]
	public class SettingInfo
	{
		public int SettingID { get; set; }
		public string Name { get; set; }
		public bool? Value { get; set; }
		public bool? Enabled { get; set; }
		public int? IntValue { get; set; }
		public string StringValue { get; set; }
		public bool? BoolValue { get; set; }
	}
	#endregion
}
