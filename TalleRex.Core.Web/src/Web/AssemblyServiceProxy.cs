/*
 * Runs web service calls in-process by reflection instead of over the network. Invoke finds the
 * service class named in the local service file at Url and creates one instance of it. It then
 * copies the SOAP header values from ParentProxy's method of the same name onto that instance and
 * calls the matching service method. The Begin/End, task and callback entry points run Invoke on a
 * thread-pool task and share the Cancel token source, which each of them replaces on every call.
 * Results take the shape of a SOAP proxy result: the return value first, then any ref or out
 * values.
 */
#pragma warning disable 1591
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Services.Protocols;
using System.Text.RegularExpressions;
using TalleRex.Core;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
namespace TalleRex.Core.Web {
    [System.ComponentModel.DesignerCategoryAttribute("")]
    [System.Web.Services.WebServiceBindingAttribute(Namespace = "http://smbsaas/TalleRex/server/")]
    
    public class AssemblyServiceProxy : IServiceProxy, IAsyncServiceProxy, IBeginEndServiceProxy, IOldAsyncServiceProxy, IDirectServiceProxy {
		/// <summary>
		/// Must be set before Invoke resolves a service: its type supplies the proxy method whose
		/// SOAP header members are read, and its instance supplies their values.
		/// </summary>
		public ServiceProxy ParentProxy { get; set; }

		/// <summary>
		/// Replaced by each asynchronous entry point, so CancelAsync only reaches the token of the
		/// most recent call.
		/// </summary>
		private CancellationTokenSource Cancel = new CancellationTokenSource();
		public AssemblyServiceProxy() {}
		public AssemblyServiceProxy(ServiceProxy parent) => ParentProxy = parent;

		/// <summary>
		/// Resolved once from the service file and kept afterwards; while it is set, Invoke no
		/// longer reads the file.
		/// </summary>
		Type ServiceType;
		/// <summary>
		/// One instance serves every call on this proxy, which is why Invoke locks on it while
		/// headers are set and the method runs.
		/// </summary>
		object Service;

		MemberInfo[] SoapHeaders;
		MemberInfo[] ProxySoapHeaders;
		private string BaseUrl => Url.Substring(0, Url.LastIndexOf('/'));
		public string Url { get; set; }
		Version IServiceProxy.HttpVersion { get; set; }
		bool IServiceProxy.AllowAutoRedirect { get; set; }
		string IServiceProxy.ConnectionGroupName { get; set; }
		CookieContainer IServiceProxy.CookieContainer { get; set; }
		string IServiceProxy.Username { get; set; }
		string IServiceProxy.Password { get; set; }
		bool IServiceProxy.EnableDecompression { get; set; }
		bool IServiceProxy.PreAuthenticate { get; set; }
		IWebProxy IServiceProxy.Proxy { get; set; }
		Encoding IServiceProxy.RequestEncoding { get; set; }
		bool IServiceProxy.RequireMtom { get; set; }
		SoapProtocolVersion IServiceProxy.SoapVersion { get; set; }
		int IServiceProxy.Timeout { get; set; }
		bool IServiceProxy.UnsafeAuthenticatedConnectionSharing { get; set; }
		string IServiceProxy.Url { get; set; }
		bool IServiceProxy.UseDefaultCredentials { get; set; }
		string IServiceProxy.UserAgent { get; set; }

		IAsyncResult IBeginEndServiceProxy.BeginInvoke(string methodName, object[] parameters ,AsyncCallback callback, object asyncState) {
			Cancel = new CancellationTokenSource();
			// The task carries asyncState as its AsyncState and is a Task<object[]>, which
			// EndInvoke relies on when it casts the IAsyncResult back.
			var task = Task.Factory.StartNew(s => Invoke(methodName, parameters), asyncState, Cancel.Token, TaskCreationOptions.None, TaskScheduler.Default);
			// The callback receives the completed task itself as its IAsyncResult.
			if (callback != null) task.ContinueWith(t => callback(t));
			return task;
		}

		object[] IBeginEndServiceProxy.EndInvoke(IAsyncResult asyncResult) {
			// Blocks until Invoke finishes; an exception from Invoke surfaces here wrapped in an
			// AggregateException.
			return ((Task<object[]>)asyncResult).Result;
		}
		void IBeginEndServiceProxy.Abort() {}

		void IServiceProxy.Discover() {}

		/// <summary>
		/// Empty index list for PropertyInfo.GetValue and SetValue on non-indexed properties,
		/// shared so no array is allocated per header.
		/// </summary>
		static object[] noIndex = new object[0];

		public object[] Invoke(string methodName, object[] parameters ) {
			var localUrl = Paths.Absolute(Url);

			MethodInfo serviceHandler = null, ProxyMethod = null;
			
			if (ServiceType == null && HostingEnvironment.VirtualPathProvider.FileExists(localUrl)) {
				// alternative way to create a webservice when there is no service proxy available
				var fileContent = new StreamReader(VirtualPathProvider.OpenFile(localUrl)).ReadToEnd();
				// Takes the Class attribute value from the file's directive, ignoring case, e.g.
				// Class="Shop.OrderService" yields "Shop.OrderService". If nothing matches,
				// Service stays null and the call ends in NotSupportedException.
				var classNameMatch = Regex.Match(fileContent, @"\sclass\s*=\s*""(?<class>[a-zA-Z0-9_.]+)""", RegexOptions.IgnoreCase);
				if (classNameMatch.Success && classNameMatch.Groups["class"].Success) {
					var className = classNameMatch.Groups["class"].Value;
					// throwOnError is true, so an unknown class name throws here instead of
					// leaving ServiceType null.
					ServiceType = BuildManager.GetType(className, true);
					Service = Activator.CreateInstance(ServiceType);
				}
			}

			if (Service != null) {
				// Both lookups go by name alone, so an overloaded name throws
				// AmbiguousMatchException, and a name missing on either side leaves null and fails
				// at the header queries below.
				serviceHandler = ServiceType.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
				ProxyMethod = ParentProxy.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);

				var serviceHeaderNames = from a
						in serviceHandler.GetCustomAttributes(true).OfType<SoapHeaderAttribute>()
						select a.MemberName;

				// Each [SoapHeader] member name on the service method resolves to a public
				// property, or to a field when no property has that name.
				SoapHeaders = (from p in serviceHeaderNames
							   select ServiceType.GetProperty(p, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy)
							   as MemberInfo ?? ServiceType.GetField(p, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy)).ToArray();

				var proxyHeaderNames = from a
						   in ProxyMethod.GetCustomAttributes(true).OfType<SoapHeaderAttribute>()
						   select a.MemberName;
				// Proxy header members are keyed by their type; two proxy headers of the same type
				// make ToDictionary throw ArgumentException.
				var proxySoapHeaders = (from p in proxyHeaderNames
									   select ProxyMethod.DeclaringType.GetProperty(p, BindingFlags.Instance | BindingFlags.Public) 
									   as MemberInfo ?? ProxyMethod.DeclaringType.GetField(p, BindingFlags.Instance | BindingFlags.Public))
									   .ToDictionary(p => (p as PropertyInfo)?.PropertyType ?? (p as FieldInfo)?.FieldType);
									   


				// Pairs each service header with the proxy header of the same type, position by
				// position; a service header type that the proxy method does not declare throws
				// KeyNotFoundException.
				ProxySoapHeaders = SoapHeaders.Select(h => proxySoapHeaders[(h as PropertyInfo)?.PropertyType ?? (h as FieldInfo)?.FieldType]).ToArray();
				
				// Header values are instance state on the shared service object, so setting them
				// and running the method must not interleave with another call.
				lock (Service) {
					for (var h = 0; h < SoapHeaders.Length; h++) {
						dynamic po = ProxySoapHeaders[h] is PropertyInfo ? ((PropertyInfo)ProxySoapHeaders[h]).GetValue(ParentProxy, noIndex) : ((FieldInfo)ProxySoapHeaders[h]).GetValue(ParentProxy);
						if (SoapHeaders[h] is PropertyInfo) ((PropertyInfo)SoapHeaders[h]).SetValue(Service, po, noIndex);
						else ((FieldInfo)SoapHeaders[h]).SetValue(Service, po);
					}
					var context = HttpContext.Current;
					var oldPath = context?.Request.Url.AbsolutePath;
					// Points the current request path at Url during the call so the service code
					// sees the request as addressed to itself; skipped when there is no
					// HttpContext.
					context?.RewritePath(Url);
					var result = serviceHandler.Invoke(Service, parameters);
					context?.RewritePath(oldPath);
					// IsByRef is true for both ref and out parameters, and MethodInfo.Invoke has
					// already written their new values back into parameters.
					var outParams = from op in serviceHandler.GetParameters()
									where op.IsOut || op.ParameterType.IsByRef
									select op;
					var outValues = from op in outParams
									select parameters[op.Position];
					// E.g. bool Find(int id, out string name) returns { true, parameters[1] }.
					return new [] { result }.Concat(outValues).ToArray();
				}
			} else {
				throw new NotSupportedException("Method or Service could not be found.");
			}
		}
		
		/// <summary>
		/// A failing Invoke does not fault the task: the exception is dropped, the token is
		/// cancelled and the task result is null, so callers must check for null.
		/// </summary>
		public Task<object[]> InvokeTaskAsync(string methodName, params object[] parameters) {
			Cancel = new CancellationTokenSource();
			return Task.Factory.StartNew(() => {
				try {
					return Invoke(methodName, parameters);
				} catch {
					Cancel.Cancel();
					return null;
				}
			}, Cancel.Token);
		}
		void IOldAsyncServiceProxy.InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback) {
			((IOldAsyncServiceProxy)this).InvokeAsync(methodName, parameters, callback, null);
		}
		void IOldAsyncServiceProxy.InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback, object userState) {
			Cancel = new CancellationTokenSource();
			// The continuation is bound to the token, so after CancelAsync the callback is skipped
			// if it has not started yet.
			Do.Later(() => Invoke(methodName, parameters), Cancel.Token)
			  .ContinueWith(t => callback(userState), Cancel.Token);
		}

		void IOldAsyncServiceProxy.CancelAsync(object userState) {
			// userState is ignored; the latest token source is cancelled whatever state is passed.
			Cancel.Cancel();
		}
	}
}
