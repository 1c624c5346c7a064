/*
 * Holds four strings for a scheduled task view: environment, description, task id and
 * configuration id, each backed by a private field. The two-argument constructor fills only
 * environment and description, so TaskId and ConfigurationId stay null until assigned.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Scheduling
{
	[Serializable]
	public class ScheduleTaskViewConfiguration
	{
		/// <summary>
		/// Field-based formatters serialize these private fields by name, so renaming them changes
		/// the serialized shape.
		/// </summary>
		private string environment;
		private string description;
        private string taskId;
        private string configurationId;
        public ScheduleTaskViewConfiguration()
		{
		}

		public ScheduleTaskViewConfiguration(string environment, string description)
		{
			this.environment = environment;
			this.description = description;
		}

		public string TaskId
		{
            get { return taskId; }
            set { taskId = value; }
		}

        public string ConfigurationId
		{
            get { return configurationId; }
            set { configurationId = value; }
        }

		public string Environment
		{
			get { return environment; }
			set { environment = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}
    }
}
