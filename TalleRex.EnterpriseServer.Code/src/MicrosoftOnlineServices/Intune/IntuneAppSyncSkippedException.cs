using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;

/// <summary>
/// Thrown when Intune app sync is skipped for an organization.
/// </summary>
public class IntuneAppSyncSkippedException : Exception
{
	/// <summary>
	/// The message is passed through to Exception unchanged; nothing else is carried.
	/// </summary>
	public IntuneAppSyncSkippedException(string message) : base(message)
	{
	}
}
