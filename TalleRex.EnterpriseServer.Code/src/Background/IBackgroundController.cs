/*
 * Declares generic starters for a synchronous action, or an asynchronous one with an optional
 * delay.
 */
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.Background
{
    public interface IBackgroundController
	{
		void Start<T>(Action<T> action);
		void StartAsync<T>(Func<T, Task> action);
		void StartAsync<T>(Func<T, Task> action, TimeSpan delay);
	}
}
