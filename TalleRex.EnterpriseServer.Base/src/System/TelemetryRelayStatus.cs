/*
 * Reports telemetry relay connection state, a message, and stream and device counts.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.System
{
	[Serializable]
	public class TelemetryRelayStatus
	{
		public bool Connected { get; set; }
		public string Message { get; set; }
		public int Streams { get; set; }
		public int Devices { get; set; }
	}
}
