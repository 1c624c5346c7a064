/*
 * Serializable provider item holding an enabled flag and an array of member strings.
 */
using TalleRex.Providers.Base.Common;
using System;

namespace TalleRex.Providers.Base.Mail;

[Serializable]
public class MailGroup : TalleRex.Providers.Base.Common.ServiceProviderItem
{
	private bool enabled;

	/// <summary>
	/// Starts as an empty array, so a new group reports zero members instead of null.
	/// </summary>
	private string[] members = new string[0];

	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	public string[] Members
	{
		get
		{
			return members;
		}
		set
		{
			members = value;
		}
	}
}
