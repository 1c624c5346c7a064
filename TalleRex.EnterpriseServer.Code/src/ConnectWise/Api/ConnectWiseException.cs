using System;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
	/// <summary>
	/// A ConnectWise lookup found nothing where the operation needs a match (for example an unknown charge code).
	/// </summary>
	public class ConnectWiseException : Exception
	{
		public ConnectWiseException(string message) : base(message)
		{
		}
	}
}
