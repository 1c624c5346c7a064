/*
 * Describes one sensitivity label to deploy: its names and tooltip, an optional parent name,
 * encryption options and footer marking options.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels
{
	public class SensitivityLabelDefinition
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Tooltip { get; set; }
		public string ParentName { get; set; }
		public bool EncryptionEnabled { get; set; }
		public string EncryptionProtectionType { get; set; }
		public bool EncryptionDoNotForward { get; set; }
		public bool EncryptionPromptUser { get; set; }
		public string EncryptionRightsDefinitions { get; set; }
		/// <summary>
		/// Kept as a string rather than a number, so it can hold a non-numeric value as well as a
		/// day count.
		/// </summary>
		public string EncryptionContentExpiredOnDateInDaysOrNever { get; set; }
		public int EncryptionOfflineAccessDays { get; set; }
		public bool FooterEnabled { get; set; }
		public string FooterText { get; set; }
		public int FooterFontSize { get; set; }
		public string FooterFontColor { get; set; }
		public string FooterAlignment { get; set; }
		public int FooterMargin { get; set; }
	}
}
