/*
 * Declares a three-member enum whose members take the implicit values 0, 1 and 2, so a default or
 * unset value reads as Database.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.  UserSearch
{
	public enum UserFieldSource
	{
		Database,
		Directory,
		Computed
	}
}
