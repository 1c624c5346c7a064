/*
 * Event-based async calls by method name, with the result delivered through a SendOrPostCallback.
 */
using System.Threading;

namespace TalleRex.Core.Web
{
	public interface IOldAsyncServiceProxy
	{
        void InvokeAsync( string methodName, object[] parameters, SendOrPostCallback callback );
        /// <summary>
        /// The userState passed here is the token that CancelAsync takes to pick which call to
        /// cancel.
        /// </summary>
        void InvokeAsync( string methodName, object[] parameters, SendOrPostCallback callback, object userState );
		void CancelAsync( object userState );
	}
}
