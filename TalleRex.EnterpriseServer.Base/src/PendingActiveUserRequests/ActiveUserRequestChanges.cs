using System;

namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests
{
	/// <summary>
	/// Request body for asking that an existing employee account be changed; a blank field
	/// leaves its value unchanged, and the two dates are sent only when set.
	/// </summary>
	public class UpdateActiveUserRequestData
	{
		public int OrganizationId { get; set; }

		public int AccountId { get; set; }

		public string DisplayName { get; set; }

		public string Initials { get; set; }

		public string ExternalEmail { get; set; }

		public int DeviceProfileOverride { get; set; }

		public int ManagerAccountId { get; set; }

		public int LevelId { get; set; }

		public DateTime? ActivationDate { get; set; }

		public DateTime? ScheduledDisableDate { get; set; }

		public bool ShouldSerializeActivationDate()
		{
			return ActivationDate.HasValue;
		}

		public bool ShouldSerializeScheduledDisableDate()
		{
			return ScheduledDisableDate.HasValue;
		}
	}

	/// <summary>
	/// Request body for asking that an employee account of an organization be disabled.
	/// </summary>
	public class DisableActiveUserRequestData
	{
		public int OrganizationId { get; set; }

		public int AccountId { get; set; }
	}
}
