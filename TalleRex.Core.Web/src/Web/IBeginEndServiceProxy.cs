/*
 * A proxy that uses the Begin/End async pattern to call remote methods by name.
 */
using System;

namespace TalleRex.Core.Web
{
	public interface IBeginEndServiceProxy
	{
		IAsyncResult BeginInvoke( string methodName, object[] parameters, AsyncCallback callback, object asyncState );
		Object[] EndInvoke( IAsyncResult asyncResult );
		void Abort();
	}
}
