/*
 * One page of trusted sites; Count is held separately from Items.
 */
namespace TalleRex.EnterpriseServer
{
	public class TrustedSitesPaged
	{
		public TrustedSiteInfo[] Items { get; set; }
		public int Count { get; set; }
	}  
}
