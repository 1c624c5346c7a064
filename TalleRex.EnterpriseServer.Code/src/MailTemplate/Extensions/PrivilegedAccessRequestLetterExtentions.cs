/*
 * Builds the privileged access request letter model. It lists what the requester asks to be
 * elevated to: PAM shadow groups, Entra directory roles and PIM-eligible Entra groups, each
 * reduced to display names. The model also carries the reason, confirmation link, linked
 * organization account and request location.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public class PrivilegedAccessRequestLetterExtentions
	{
		public static PrivilegedAccessRequestLetter GetModel(UserInfo user, UserInfo requestUser, string confirmationLink, string reasonForElevation, IPGeolocationData location, IList<ServicePAMShadowGroup> shadowGroups, DirectoryRole[] entraRoles, PimEligibleEntraGroup[] entraGroups, ExchangeAccount linkedOrgUser)
		{
			PrivilegedAccessRequestLetter model = new PrivilegedAccessRequestLetter
			{
				User = user,
				RequestUser = requestUser,
				LinkedOrgUser = linkedOrgUser,
				ConfirmationLink = confirmationLink,
				ReasonForElevation = reasonForElevation,				
			};
			// A null location gives an empty IP string rather than null, while Location itself
			// stays null.
			model.IP = location?.Ip ?? string.Empty;
			model.Location = location;
			// A null shadowGroups value becomes an empty list, so Groups is never null in the
			// model.
			model.Groups = shadowGroups?.Select(x => new PrivilegedAccessRequestLetterShadowGroup()
			{
				DisplayName = x.DisplayName,

			}).ToList() ?? new List<PrivilegedAccessRequestLetterShadowGroup>();
			// entraRoles and entraGroups have no null guard and must be non-null, because Select
			// on null throws ArgumentNullException.
			model.EntraRoles = entraRoles.Select(r => r.DisplayName).ToArray();
			model.EntraGroups = entraGroups.Select(r => r.GroupDisplayName).ToArray();
			return model;
		}
	}
}
