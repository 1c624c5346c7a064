using TalleRex.Base.Access;
using System.Reflection;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;

namespace TalleRex.EnterpriseServer.Controllers
{
	[Authorize]
	[Route("[controller]/[action]")]
	public class esAiAccessController : ControllerBase
	{
		private SecurityContext _securityContext;

		public esAiAccessController(SecurityContext securityContext)
		{
			_securityContext = securityContext;
		}

		/// <summary>
		/// Returns the endpoints the caller may discover for AI use: [AiExposed] actions whose
		/// method-level [Access] the caller satisfies. Reveals nothing beyond the caller's own access.
		/// </summary>
		[UnrestrictedAccess("Returns only the caller's own endpoint access; reveals nothing about any other account")]
		[AiExposed]
		[HttpPost]
		public string[] GetAccessibleEndpoints()
		{
			var apiDescriptions = HttpContext.RequestServices.GetRequiredService<IApiDescriptionGroupCollectionProvider>();

			// Verdicts are cached by (Perm, AccessType, AccountTypes, AlsoRequires), so each
			// distinct [Access] combination is evaluated only once per call.
			var verdicts = new Dictionary<(PeerPerm Perm, RoleAccessType Type, PeerPermContext Context, string AlsoRequires), bool>();

			// Ordinal sorted set drops duplicates and gives a stable order across calls.
			var result = new SortedSet<string>(StringComparer.Ordinal);

			foreach (var description in apiDescriptions.ApiDescriptionGroups.Items.SelectMany(g => g.Items))
			{
				// Skips the automation group and descriptions lacking a verb or path, since
				// neither could form a "VERB /path" entry.
				if (description.GroupName == "automation" || String.IsNullOrEmpty(description.HttpMethod) || description.RelativePath == null)
					continue;

				if (description.ActionDescriptor is not ControllerActionDescriptor action || !IsAiExposed(action))
					continue;

				if (!MayUse(action.MethodInfo, verdicts))
					continue;

				// Entries look like "POST /esArchivedAssets/GetArchivedAsset"; the leading slash
				// is trimmed first so it is never doubled.
				result.Add(description.HttpMethod.ToUpperInvariant() + " /" + description.RelativePath.TrimStart('/'));
			}

			return result.ToArray();
		}

		private static bool IsAiExposed(ControllerActionDescriptor action)
		{
			// Either the action or its controller carrying [AiExposed] is enough to include the
			// action.
			return action.MethodInfo.GetCustomAttribute<AiExposedAttribute>(true) != null
				|| action.ControllerTypeInfo.GetCustomAttribute<AiExposedAttribute>(true) != null;
		}

		/// <summary>
		/// An action without [Access] is discoverable. With several [Access] attributes,
		/// satisfying any one of them is enough.
		/// </summary>
		private bool MayUse(MethodInfo method, Dictionary<(PeerPerm Perm, RoleAccessType Type, PeerPermContext Context, string AlsoRequires), bool> verdicts)
		{
			// Only method-level [Access] attributes are read; controller-level ones are not
			// considered here.
			var attributes = method.GetCustomAttributes<AccessAttribute>().ToList();

			if (attributes.Count == 0)
				return true;

			foreach (var attr in attributes)
			{
				// AlsoRequires is joined into a string so the array can serve as part of a
				// value-equality key; two attributes with the same list in the same order share
				// one verdict.
				var key = (attr.Perm, attr.AccessType, attr.AccountTypes, String.Join(",", attr.AlsoRequires));

				if (!verdicts.TryGetValue(key, out var verdict))
				{
					verdict = EndpointAccessEvaluator.MayUse(_securityContext, attr);
					verdicts[key] = verdict;
				}

				// Stops at the first satisfied attribute, so later attributes may never be
				// evaluated.
				if (verdict)
					return true;
			}

			return false;
		}
	}
}
