/*
 * Defines an exception type that only passes its message to the base Exception.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public class InsufficientTenantApiPermissionsException : Exception
	{
		public InsufficientTenantApiPermissionsException(string message)
			: base(message)
		{
		}
	}
}
