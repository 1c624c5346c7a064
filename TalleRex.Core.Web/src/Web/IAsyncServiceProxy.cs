/*
 * A proxy that invokes a remote method by name and returns a Task.
 */
using System.Threading.Tasks;

namespace TalleRex.Core.Web
{
	public interface IAsyncServiceProxy
	{
        Task<object[]> InvokeTaskAsync( string method, params object[] args );
	}
}
