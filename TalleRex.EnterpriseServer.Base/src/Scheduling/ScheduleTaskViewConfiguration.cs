/*
 * Holds four string settings of a scheduled task's view: task id, configuration id, environment
 * and description, each exposed as a plain property over a private field.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Scheduling
{
	[Serializable]
	public class ScheduleTaskViewConfiguration
	{
		/// <summary>
		/// Leaves all four fields null; because the class is Serializable, runtime serialization
		/// stores these private fields.
		/// </summary>
		public ScheduleTaskViewConfiguration()
		{
		}

		/// <summary>
		/// Sets only environment and description; TaskId and ConfigurationId stay null until
		/// assigned.
		/// </summary>
		public ScheduleTaskViewConfiguration(string environment, string description)
		{
			this.environment = environment;
			this.description = description;
		}

		public string TaskId
		{
			get
			{
				return taskId;
			}
			set
			{
				taskId = value;
			}
		}

		public string ConfigurationId
		{
			get
			{
				return configurationId;
			}
			set
			{
				configurationId = value;
			}
		}

		public string Environment
		{
			get
			{
				return environment;
			}
			set
			{
				environment = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		#region private fields

		private string configurationId;
		private string description;
		private string environment;
		private string taskId;
		#endregion
	}
}
