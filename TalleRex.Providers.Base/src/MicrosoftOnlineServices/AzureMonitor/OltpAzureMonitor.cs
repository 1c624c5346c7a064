/*
 * Plain data types for Azure Monitor alerting: an action group that owns a list of e-mail
 * receivers, and an activity-log alert template. The template stores category, level and status as
 * strings and turns each into its enum value only when asked.
 */
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
namespace TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor
{
	using System;
	using System.Collections.Generic;
	using System.Management.Automation;
	using System.Xml.Serialization;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using TalleRex.Providers.Common;

	public class ActionGroupEntity
	{
		public int Id { get; set; }
		public List<EmailReceiver> EmailReceivers { get; set; }
		public string ResourceId { get; set; }
	}
	
	public class EmailReceiver
	{
		public int ActionGroupEntityId { get; set; }
		/// <summary>
		/// Excluded from XML serialization because receiver and group point at each other, and
		/// XmlSerializer cannot write a circular reference.
		/// </summary>
		[XmlIgnore]
		public ActionGroupEntity ActionGroupEntity { get; set; }
		public string EmailAddress { get; set; }
	}

	public class ActivityLogAlertTemplate
	{
		public int Id { get; set; }
		public AlertTemplate AlertTemplate { get; set; }
		public string Category { get; set; }
		public string Level { get; set; }
		public string Status { get; set; }
		public string OperationName { get; set; }
		public string Caller { get; set; }

		/// <summary>
		/// Enum.Parse is case-sensitive here, so "Administrative" parses but "administrative"
		/// throws ArgumentException. A null Category throws ArgumentNullException, and so do Level
		/// and Status in the two methods below.
		/// </summary>
		public AlertCategory GetAlertCategory()
		{
			return (AlertCategory)Enum.Parse(typeof(AlertCategory), this.Category);
		}
		public AlertEventLevel GetAlertEventLevel()
		{
			return (AlertEventLevel)Enum.Parse(typeof(AlertEventLevel), this.Level);
		}
		public AlertStatus GetAlertStatus()
		{
			return (AlertStatus)Enum.Parse(typeof(AlertStatus), this.Status);
		}
	}
}
