/*
 * Inst returns one shared instance per T, created by Activator.CreateInstance in the static
 * initializer of a nested class.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Common
{
    public class Singleton<T> where T:class
	{

		protected Singleton()
		{
		}

		public static T Inst
		{
			get { return SingletonCreator<T>.CreatorInstance; }
		}

		private sealed class SingletonCreator<S> where S:class
		{
			private static readonly S instance = Activator.CreateInstance<S>();

			public static S CreatorInstance
			{
				get => instance;
			}
		}
		

	}
}
