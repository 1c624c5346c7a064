/*
 * Carries either a telemetry hub token or an error message.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.System
{
	[Serializable]
	public class TelemetryHubTokenResult
	{
		public string Token { get; set; }
        public string Error { get; set; }
	}
}
