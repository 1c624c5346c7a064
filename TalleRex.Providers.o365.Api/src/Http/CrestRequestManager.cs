using System;

namespace TalleRex.Providers.o365.Api.Http
{
	/// <summary>
	/// Reports a failed reply as CommunicationRequestManager does: a CrestApiException read from the
	/// CrestErrorObject body, or from the status code and reason phrase when the body cannot be read.
	/// </summary>
	public class CrestRequestManager : CommunicationRequestManager
	{
		public CrestRequestManager(Uri baseUrl) : base(baseUrl)
		{
		}
	}
}
