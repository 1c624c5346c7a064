using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
	//
	// 摘要:
	//     ENUM has the following members:
	//
	//   -|-|-
	//   Name|Description|Constant
	//   NotStarted|Indicates that search results will include tasks that are not started yet.|notStarted
	//   InProgress|Indicates that search results will include tasks that are in progress.|inProgress
	//   Completed|Indicates that search results will include tasks that are completed.|completed
	//   WaitingOnSomeoneElse|Indicates that search results will include tasks that are waiting on someone
	//     else.|waitingOnSomeoneElse
	//   Deferred|Indicates that search results will include deferred tasks.|deferred
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTTaskItemStatus
	{
		// 摘要:
		//     Indicates that search results will include tasks that are not started yet.
		[EnumMember(Value = "NotStarted")]
		NotStarted = 1,
		// 摘要:
		//     Indicates that search results will include tasks that are in progress.
		[EnumMember(Value = "InProgress")]
		InProgress = 2,
		// 摘要:
		//     Indicates that search results will include tasks that are completed.
		[EnumMember(Value = "Completed")]
		Completed = 3,
		// 摘要:
		//     Indicates that search results will include tasks that are waiting on someone
		//     else.
		[EnumMember(Value = "WaitingOnSomeoneElse")]
		WaitingOnSomeoneElse = 4,
		// 摘要:
		//     Indicates that search results will include deferred tasks.
		[EnumMember(Value = "Deferred")]
		Deferred = 5
	}
}
