/*
 * Returns the commands an agent should run, a result code and the error text.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent
{
	[DataContract]
	[AutoDataContract]
	public class AgentResult
	{
		[DataMember]
		public AgentCommand[] CommandsToExecute { get; set; }

		[DataMember]
		public int ResultCode { get; set; }

		[DataMember]
		public string Error { get; set; }

		/// <summary>
		/// Depends only on Error being null or empty; ResultCode is not checked.
		/// </summary>
		public bool IsSuccess
		{
			get { 
                return string.IsNullOrEmpty(Error);
            }
		}
	}
}
