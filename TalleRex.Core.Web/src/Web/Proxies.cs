/*
 * Supporting types for service proxies: an assembly attribute listing proxy classes, an empty
 * proxy configuration, a description of a proxy method as a REST POST call, and a registry mapping
 * a service contract interface to its proxy class. ProxyTypes fills itself lazily from the
 * contract's assembly the first time an unknown contract is looked up.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using TalleRex.Providers;
using System.Collections.ObjectModel;
using System.ServiceModel;
using TalleRex.Core;

namespace TalleRex.Core.Web {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class ServiceProxyAttribute : Attribute {
		public ServiceProxyAttribute(Type proxyType) : this() {
			ProxyType = proxyType;
		}

		public ServiceProxyAttribute() {}

		public Type ProxyType { get; set; }
	}

	/// <summary>
	/// Configuration with no credentials, no server URL, a zero timeout and configure actions that
	/// do nothing.
	/// </summary>
	public class NoServiceProxyConfiguration : IServiceProxyConfiguration {
		public void Configure(ServiceProxy proxy) {}

		public string Username => null;

		public string Password => null;

		public TimeSpan Timeout => default(TimeSpan);

		public string ServerUrl => null;

		public Action<WSE3ServiceProxy> ConfigureWSE3 => proxy => {};

	}

	public class MethodReflection {
		public string RestUrl { get; set; }
		public string Method { get; set; }

		public List<ParameterReflection> ParameterReflection { get; set; }

		public Type ReturnType { get; set; }

		public MethodReflection(ServiceProxy parentProxy, string url, string methodName) {
			var t = parentProxy.GetType();
			// Requires a single public instance method of that name on the proxy type; a missing
			// one leaves mi null and fails at ReturnType.
			var mi = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public);
			RestUrl = url;
			if (RestUrl.EndsWith(".asmx"))
				RestUrl = RestUrl.Substring(0, RestUrl.Length - 5);
			RestUrl = RestUrl + '/' + methodName;
			ReturnType = mi.ReturnType;

			var parameters = mi.GetParameters().ToArray();
			Method = "POST";

			ParameterReflection = new List<ParameterReflection>();
			for (int a = 0; a < parameters.Length; a++) {
				var p = new ParameterReflection {Info = parameters[a], ParamType = ParamType.Body};
				ParameterReflection.Add(p);
			}

		}
	}

	public class ParameterReflection {
		public ParameterInfo Info { get; set; }
		public ParamType ParamType { get; set; }
		public object Value { get; set; }
	}

	public class ProxyTypes : KeyedCollection<Type, Type> {
		protected override Type GetKeyForItem(Type item) {
			return item
				.GetInterfaces()
				.FirstOrDefault(type => type
					.GetCustomAttributes(typeof(ServiceContractAttribute), false)
					.OfType<ServiceContractAttribute>()
					.Any());
		}

		private void FindProxyTypes(Assembly assembly) {
			var proxyTypes = from a
						 in assembly.GetCustomAttributes(typeof(ServiceProxyAttribute), false).OfType<ServiceProxyAttribute>()
							 select a.ProxyType;
			foreach (var type in proxyTypes) {
				try {
					// Add throws for a key already present; such types are skipped so the
					// remaining attributes still register.
					Add(type);
				} catch {}
			}
		}

		public new Type this[Type contract] {
			get {
				if (!Contains(contract))
					FindProxyTypes(contract.Assembly);
				// Still throws KeyNotFoundException when the contract's assembly names no proxy
				// for it.
				return base[contract];
			}

		}

		public static ProxyTypes Types = new ProxyTypes();

		public static Type ForContract(Type contract) {
			return Types[contract];
		}
	}
}
