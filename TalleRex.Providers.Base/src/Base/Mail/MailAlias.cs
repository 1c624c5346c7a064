/*
 * Extends MailAccount with one settable string, ForwardTo, and the class is marked serializable.
 */
using System;

namespace TalleRex.Providers.Base.Mail;

[Serializable]
public class MailAlias : MailAccount
{
	private string forwardTo;

	public string ForwardTo
	{
		get
		{
			return forwardTo;
		}
		set
		{
			forwardTo = value;
		}
	}
}
