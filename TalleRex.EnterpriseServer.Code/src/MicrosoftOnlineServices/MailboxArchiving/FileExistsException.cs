/*
 * Exception that carries only the message passed to its single constructor.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;

public class FileExistsException : Exception
{
	public FileExistsException(string message)
		: base(message)
	{
	}
}
