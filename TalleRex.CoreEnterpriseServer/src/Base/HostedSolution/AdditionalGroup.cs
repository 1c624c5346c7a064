/*
 * Holds a group's numeric id and name as a plain settable pair, each property reading and writing
 * its own backing field.
 */
namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
	public class AdditionalGroup
	{
		private int groupId;
		private string groupName;
		public int GroupId
		{
			get
			{
				return groupId;
			}
			set
			{
				groupId = value;
			}
		}
		public string GroupName
		{
			get
			{
				return groupName;
			}
			set
			{
				groupName = value;
			}
		}
	}
}
