/*
 * Serializable Skype for Business policy and federation models. Some boolean settings are marked
 * with PsObjectProperty. The federation types override ToString to give one-line text for logs or
 * messages.
 */
using System;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
	[Serializable]
	public class ConferencingPolicy
	{
		[PsObjectProperty]
		public bool AllowIPVideo { get; set; }
	}

	[Serializable]
	public class ExternalAccessPolicy
	{
		[PsObjectProperty]
		public bool EnableFederationAccess { get; set; }

		[PsObjectProperty]
		public bool EnableOutsideAccess { get; set; }
	}

	[Serializable]
	public class FederationDomain
	{
		public string Domain { get; set; }
		public DomainStatus Status { get; set; }

		public override string ToString()
		{
			// Gives, for example, "Domain='a.example'; Status=Allowed", with the status written as
			// its enum name.
			return $"Domain='{Domain}'; Status={Status}";
		}
	}

	[Serializable]
	public class MobilityPolicy
	{
		[PsObjectProperty]
		public bool EnableOutsideVoice { get; set; }

		[PsObjectProperty]
		public bool EnableMobility { get; set; }
	}

	[Serializable]
	public class TenantFederationSettings
	{
		public TenantFederationSettings()
		{
			// Starts with an empty array, so Domains is never null unless a caller sets it to
			// null.
			this.Domains = new FederationDomain[0];
		}

		public FederationExternalAccessType ExternalAccessType { get; set; }

		[PsObjectProperty]
		public bool AllowPublicUsers { get; set; }

		public FederationDomain[] Domains { get; set; }

		public override string ToString()
		{
			// Leaves out Domains. Only the access type and public-user flag appear in the text.
			return $"ExternalAccessType={ExternalAccessType}; AllowPublicUsers={AllowPublicUsers}";
		}
	}
}
