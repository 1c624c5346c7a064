using TalleRex.EnterpriseServer.Base.Exceptions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.Processes;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entities.User;
using TalleRex.EnterpriseServer.Code.Database;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserSearch.Mappers;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserSearch.Workers;
using TalleRex.EnterpriseServer.Code.HostedSolution.Processors;
using TalleRex.EnterpriseServer.Code.HostedSolution.Processors.Context;
using TalleRex.EnterpriseServer.Code.MeteredBilling;
using TalleRex.EnterpriseServer.Code.Pricing;
using TalleRex.EnterpriseServer.Code.Statistics.Accounts;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.  UserSearch
{
	/// <summary>
	/// Where the value of a user field is taken from.
	/// </summary>
	public enum UserFieldSource
	{
		Database,
		Directory,
		/// <summary>
		/// The value is derived from other data rather than stored.
		/// </summary>
		Computed
	}
}
