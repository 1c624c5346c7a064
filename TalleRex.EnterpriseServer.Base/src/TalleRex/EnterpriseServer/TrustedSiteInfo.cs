/*
 * Serializable record of a trusted site: numeric id, URL and free-text comments.
 */
using System;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer
{
	#region TrustedSiteInfo
	[Serializable]
	public class TrustedSiteInfo
	{
		public int ID { get; set; }
		public string Url { get; set; }
		public string Comments { get; set; }
	}
	#endregion
}
