namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis
{
	/// <summary>A generated PDF, attached by its own name alongside the compliance report files.</summary>
	public sealed class SecurityPostureAnalysisPdf
	{
		/// <summary>
		/// The file name is used as the attachment name, so it must be unique among the email's
		/// attachments.
		/// </summary>
		public SecurityPostureAnalysisPdf(string fileName, byte[] content)
		{
			FileName = fileName;
			Content = content;
		}

		public string FileName { get; }
		public byte[] Content { get; }
	}
}
