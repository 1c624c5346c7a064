namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
	public class UserVerificationInfo
	{
		public int SecondsAgo { get; set; }

		/// <summary>
		/// Null when no verification method is recorded; SecondsAgo is a plain int that defaults to
		/// 0.
		/// </summary>
		public UserVerificationMethod? Method { get; set; }
	}
}
