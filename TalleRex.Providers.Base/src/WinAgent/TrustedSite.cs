/*
 * Describes one trusted-site entry with URL, zone, comment and inherited flag; ToString prints all
 * four, and a null Url or Comment appears as empty text.
 */
using System;

namespace TalleRex.Providers.WinAgent
{
	[Serializable]
	public class TrustedSite
	{
		public string Url { get; set; }

		public string Comment { get; set; }

		public bool IsInherited { get; set; }

		public TrustedSiteZone Zone { get; set; }
		
		public override string ToString()
		{
			return String.Format("Url: {0}, Zone: {1}, Comment: {2}, IsInherited: {3}", Url, Zone, Comment, IsInherited);
		}
	}
}
