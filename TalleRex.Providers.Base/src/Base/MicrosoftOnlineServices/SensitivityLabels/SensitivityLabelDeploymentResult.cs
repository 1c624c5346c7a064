/*
 * Outcome types for sensitivity labels. One compares the expected labels with the labels the
 * tenant has. The other, built on ResultObject, counts labels created and skipped and records
 * policy changes and failed labels.
 */
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels
{
	public class SensitivityLabelComplianceStatus
	{
		public bool IsCompliant { get; set; }
		public string[] MissingLabels { get; set; }
		public string[] MatchedLabels { get; set; }
		public TenantSensitivityLabel[] TenantLabels { get; set; }
	}

	public class SensitivityLabelDeploymentResult : ResultObject
	{
		public int LabelsCreated { get; set; }
		public int LabelsSkipped { get; set; }
		public bool PolicyCreated { get; set; }
		public bool PolicyUpdated { get; set; }
		public string[] FailedLabels { get; set; }
	}
}
