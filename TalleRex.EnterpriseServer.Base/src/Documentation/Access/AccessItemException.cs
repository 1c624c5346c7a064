/*
 * Defines an exception for access-item errors whose three constructors pass straight to
 * Exception's matching ones.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Access;

public class AccessItemException : Exception
{
	public AccessItemException()
		: base() { }
	public AccessItemException(string message)
		: base(message) { }
	public AccessItemException(string message, Exception innerException)
		: base(message, innerException) { }
}
