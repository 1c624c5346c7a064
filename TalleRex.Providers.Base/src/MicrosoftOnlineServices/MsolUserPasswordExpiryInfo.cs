using System;

namespace TalleRex.Providers.MicrosoftOnlineServices
{
	using System.Runtime.Serialization;
	
	/// <summary>
	/// Contains information related to the password's expiry. Can be used to determine if a user's password has expired, when it will expire, and when to notify the user of an upcoming expiry date.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class MsolUserPasswordExpiryInfo
	{
		[DataMember]
		public string UserPrincipalName { get; set; }

		/// <summary>
		/// Gets the date of last password change.
		/// </summary>
		[DataMember]
		public Nullable<System.DateTime> LastPasswordChangeTimestamp { get; set; }

		/// <summary>
		/// Gets the Validity Period of the password, after which the password expires.
		/// </summary>
		[DataMember]
		public Nullable<int> ValidityPeriod { get; set; }

		/// <summary>
		/// Gets the notification days for password expiry email to be sent to the user.
		/// </summary>
		[DataMember]
		public Nullable<int> NotificationDays { get; set; }

		/// <summary>
		/// Gets whether the password Never Expires.
		/// </summary>
		[DataMember]
		public bool PasswordNeverExpires { get; set; }

		/// <summary>
		/// Gets date when the password will expire,
		/// </summary>
		public Nullable<DateTime> PasswordExpiryLocalTime
		{
			get
			{
				try
				{
					// Both inputs must be present or the result is null. AddDays throws
					// ArgumentOutOfRangeException when the sum leaves the DateTime range, and the
					// catch turns that into DateTime.MaxValue. ToLocalTime treats an Unspecified
					// kind as UTC.
					return (LastPasswordChangeTimestamp != null && ValidityPeriod != null)
						? LastPasswordChangeTimestamp.Value.AddDays(ValidityPeriod.Value).ToLocalTime()
						: (DateTime?)null;
				}
				catch (Exception)
				{
					// typically will indicate password never expires
					return DateTime.MaxValue;
				}
			}
		}

		/// <summary>
		/// Are notifications needed
		/// </summary>
		public bool IsNeedNotification
		{
			get
			{
				// Read once so the getter and its try/catch run a single time.
				DateTime? passwordExpiryLocalTime = PasswordExpiryLocalTime;

				if 
				( 
					   LastPasswordChangeTimestamp != null 
					&& ValidityPeriod != null	
					&& NotificationDays != null
					&& passwordExpiryLocalTime != null 
				)
				{
					// Days truncates toward zero, so 10.9 days left counts as 10. An expiry
					// already passed gives a negative value, which always satisfies the check
					// below. DateTime.MaxValue gives a huge value, which never does.
					TimeSpan date = passwordExpiryLocalTime.Value.Subtract(DateTime.Now);
					// Example: changed 80 days ago with a 90-day validity leaves 10 days. With
					// NotificationDays of 14, 10 <= 14 gives true.
					return date.Days <= NotificationDays;
				}
				else
					return false;
			}
		}
	}
}
