using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
	/// <summary>
	/// The handler's view of its own execution row: the captured before-state and the result
	/// summary.
	/// </summary>
	public sealed class GuardedActionContext : IGuardedActionContext
	{
		public string BeforeStateJson { get; private set; }

		public string ResultSummary { get; private set; }

		public void CaptureBeforeState(object state)
		{
			// A string is stored as given, taken to be JSON already; any other object is
			// serialized, and null clears the state.
			BeforeStateJson = state switch
			{
				null => null,
				string json => json,
				_ => JsonConvert.SerializeObject(state)
			};
		}

		public void SetResult(string summary) => ResultSummary = summary;
	}
}
