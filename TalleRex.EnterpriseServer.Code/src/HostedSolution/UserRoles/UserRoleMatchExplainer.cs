using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	/// <summary>
	/// Converts matched rule definitions into <see cref="UserRoleMatchExplanation"/> instances,
	/// naming each condition that made the rule apply.
	/// </summary>
	public static class UserRoleMatchExplainer
	{
		/// <summary>
		/// Explains every supplied match, preserving order. <paramref name="locationName"/> is
		/// optional and only used to give a location-match a readable display value.
		/// </summary>
		public static UserRoleMatchExplanation[] Explain(
			IEnumerable<UserRoleDefinition> matches,
			Func<int, string> locationName = null)
		{
			// A null sequence gives an empty array; each element goes through the single-rule
			// overload, so a null element throws there.
			return (matches ?? Enumerable.Empty<UserRoleDefinition>())
				.Select(role => Explain(role, locationName))
				.ToArray();
		}

		/// <summary>
		/// Explains a single rule by walking its populated conditions in the fixed order
		/// JobTitle, Department, Location; absent conditions are skipped.
		/// </summary>
		public static UserRoleMatchExplanation Explain(
			UserRoleDefinition role,
			Func<int, string> locationName = null)
		{
			// MatchedOn is assumed to be initialized by the explanation type; this method only
			// adds to it.
			UserRoleMatchExplanation explanation = new UserRoleMatchExplanation
			{
				UserRoleId = role.Id,
				UserRoleName = role.Name
			};

			// JobTitle condition — only present when non-empty after trimming.
			if (!string.IsNullOrWhiteSpace(role.JobTitle))
			{
				// Values are trimmed to match how the matcher compares them, so the explanation
				// shows the text that actually matched.
				string jobTitle = role.JobTitle.Trim();
				explanation.MatchedOn.Add(new UserRoleMatchCondition
				{
					ConditionType = UserRoleMatchConditionType.JobTitle,
					Value = jobTitle,
					DisplayValue = jobTitle
				});
			}

			// Department condition — only present when non-empty after trimming.
			if (!string.IsNullOrWhiteSpace(role.Department))
			{
				string department = role.Department.Trim();
				explanation.MatchedOn.Add(new UserRoleMatchCondition
				{
					ConditionType = UserRoleMatchConditionType.Department,
					Value = department,
					DisplayValue = department
				});
			}

			// Location condition — only present when LocationId has a value.
			if (role.LocationId.HasValue)
			{
				int locationId = role.LocationId.Value;
				// Invariant culture keeps Value stable across server locales, for example 1234
				// always renders as "1234".
				string value = locationId.ToString(CultureInfo.InvariantCulture);
				// A blank or missing name from the callback falls back to the numeric id as the
				// display value.
				string displayValue = locationName != null ? locationName(locationId) : null;

				explanation.MatchedOn.Add(new UserRoleMatchCondition
				{
					ConditionType = UserRoleMatchConditionType.Location,
					Value = value,
					DisplayValue = string.IsNullOrWhiteSpace(displayValue) ? value : displayValue
				});
			}

			// With no populated conditions MatchedOn stays empty; the matcher never returns such
			// rules.
			return explanation;
		}
	}
}
