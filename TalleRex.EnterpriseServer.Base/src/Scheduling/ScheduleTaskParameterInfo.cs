using System;

namespace TalleRex.EnterpriseServer.Base.Scheduling
{
	/// <summary>
	/// One parameter value of a schedule, keyed by ParameterId.
	/// </summary>
	[Serializable]
	public class ScheduleTaskParameterInfo
	{
		public string TaskId { get; set; }
		public string ParameterId { get; set; }
		public ScheduleTaskParameterType DataType { get; set; }
		public string ParameterValue { get; set; }
		public string DefaultValue { get; set; }
	}
}
