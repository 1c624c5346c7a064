/*
 * Enumeration with a single folder type, DeletedUsersData, fixed at zero.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer
{
	public enum StorageSpaceFolderTypes
	{
		DeletedUsersData = 0
	}
}
