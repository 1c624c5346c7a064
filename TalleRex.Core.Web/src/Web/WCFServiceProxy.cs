/*
 * Adapts a WCF client channel of contract type T to the IWCFServiceProxy call surface, with a
 * parent ServiceProxy supplying credentials, timeout and header values. The channel factory and
 * the channel are built lazily on first use from Binding and Endpoint (set through Url), so these
 * must be set before the first call. Invoke copies SOAP headers declared on the parent's
 * same-named method onto the channel and calls the contract method by reflection. It returns the
 * return value followed by any out or ref values, passed through ServiceProxy.Import. The
 * Begin/End and async variants run Invoke through Do.Later, using one cancellation source that
 * Abort and CancelAsync cancel.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using SoapHeaderAttribute = System.Web.Services.Protocols.SoapHeaderAttribute;
using TalleRex.Core.Web.WCF;

namespace TalleRex.Core.Web
{
    public class WCFServiceProxy<T> : IWCFServiceProxy
    {
        public const bool UseBasicAuth = false;

        private string url;
        private T channel;
        private ChannelFactory<T> factory;
        /// <summary>
        /// One source serves the proxy's whole lifetime and is never replaced, so after Abort every
        /// later task and continuation gets an already-cancelled token.
        /// </summary>
        private CancellationTokenSource Cancel = new CancellationTokenSource();

        public object[] Import(object[] results)
        {
            return ServiceProxy.Import(results);
        }

        public ServiceProxy ParentProxy { get; set; }

        /// <summary>
        /// Fixed at false; assignments are ignored.
        /// </summary>
        public bool RequireMtom
        {
            get { return false; }
            set { }
        }

        public string Url
        {
            get { return url; }
            // Also rebuilds Endpoint from the new address; a factory that already exists keeps the
            // endpoint it was built with.
            set
            {
                url = value;
                Endpoint = new EndpointAddress(url);
            }
        }

        public Version HttpVersion { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public SoapProtocolVersion SoapVersion { get; set; }
        public bool AllowAutoRedirect { get; set; }
        public System.Net.CookieContainer CookieContainer { get; set; }
        public bool EnableDecompression { get; set; }
        public System.Net.IWebProxy Proxy { get; set; }
        public bool UnsafeAuthenticatedConnectionSharing { get; set; }
        public string UserAgent { get; set; }
        public string ConnectionGroupName { get; set; }
        private System.Net.ICredentials Credentials { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool PreAuthenticate { get; set; }
        public System.Text.Encoding RequestEncoding { get; set; }

        public int Timeout { get; set; }

        public System.ServiceModel.Channels.Binding Binding { get; set; }
        public EndpointAddress Endpoint { get; set; }

        /// <summary>
        /// Built once, on first access. Username, Password and Timeout are overwritten from
        /// ParentProxy here, so values set on this object beforehand do not survive. If either
        /// credential is non-null, a SecurityHeader is added as an endpoint behavior. With neither
        /// credential, only a parent marked public or common may proceed; any other parent gets
        /// NotSupportedException. Example: a parent Timeout of 90 seconds becomes 90000 ms, which
        /// then becomes the channel's OperationTimeout.
        /// </summary>
        public T Channel
        {
            get
            {
                if (channel == null)
                {
                    Password = ParentProxy.Password;
                    Username = ParentProxy.Username;
                    Timeout = (int)ParentProxy.Timeout.TotalMilliseconds;
					
					if ((this.Password != null || this.Username != null))
                    {
                        var header = new SecurityHeader()
                        {
                            Username = Username,
                            Password = Password
                        };
                        // Added before CreateChannel, since the factory applies its endpoint
                        // behaviors when it opens.
                        this.Factory.Endpoint.Behaviors.Add(header);
                    }
                    else if (!this.ParentProxy.IsPublic && !this.ParentProxy.IsCommon)
                    {
                        throw new NotSupportedException("This proxy requires credentials.");
                    }

                    channel = this.Factory.CreateChannel();
                    // Channels produced by ChannelFactory implement IClientChannel, so this cast
                    // gives access to the per-channel settings set below.
                    var ch = channel as IClientChannel;
                    ch.AllowInitializationUI = false;
                    ch.AllowOutputBatching = false;
                    ch.OperationTimeout = TimeSpan.FromMilliseconds(Timeout);
                }

                return channel;
            }
        }
        /// <summary>
        /// Created once from Binding and Endpoint as they stand on first access; later changes to
        /// either are not picked up.
        /// </summary>
        public ChannelFactory<T> Factory
        {
            get
            {
                if (factory == null)
                    factory = new ChannelFactory<T>(Binding, Endpoint);
                return factory;
            }
        }

        public void Discover() { }

        /// <summary>
        /// Runs Invoke through Do.Later and returns the task itself as the IAsyncResult, which
        /// EndInvoke relies on when it casts back to Task&lt;object[]&gt;. The callback receives
        /// that same task.
        /// </summary>
        public IAsyncResult BeginInvoke(string methodName, object[] parameters, AsyncCallback callback, object asyncState)
        {
            Task<object[]> task = Do.Later(() => Invoke(methodName, parameters), Cancel.Token);
            task.ContinueWith((t) => callback(t), Cancel.Token);

            return task;
        }

        /// <summary>
        /// Blocks until the task finishes by reading Result, then passes the array through Import.
        /// </summary>
        public object[] EndInvoke(IAsyncResult asyncResult)
        {
            return Import(((Task<object[]>)asyncResult).Result);
        }

        public void Abort()
        {
            Cancel.Cancel();
        }

        private static object[] noIndex = new object[0];
        /// <summary>
        /// Looks up methodName as a public instance method on both the contract T and the parent
        /// proxy's type. The parent's method supplies the SoapHeader attributes; the contract's
        /// method is the one called. For each header member name, the value is read from the parent
        /// (property first, then field) and set on the channel before the call.
        /// </summary>
        public object[] Invoke(string methodName, object[] parameters)
        {
            var channel_type = typeof(T);
            var type = this.GetType();
            var parenttype = this.ParentProxy.GetType();
            var method = channel_type.GetMethod(methodName,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

            var ancestorMethod = parenttype.GetMethod(methodName,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            var headers = ancestorMethod.GetCustomAttributes(true)
                .OfType<SoapHeaderAttribute>()
                .Select(a => a.MemberName);


            foreach (var item in headers)
            {
                var field = parenttype.GetProperty(item,
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy) ??
                    (System.Reflection.MemberInfo)parenttype.GetField(item,
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);

                // field is whichever of the property or the field was found; a property is read
                // with an empty index array.
                var value = field is System.Reflection.PropertyInfo ?
                    (field as System.Reflection.PropertyInfo).GetValue(this.ParentProxy, noIndex) :
                    (field as System.Reflection.FieldInfo).GetValue(this.ParentProxy);

                ClientSoapHeaderHelper.SetHeader(Channel as IClientChannel, item, value);
            }

            // Channel is read here, so the first Invoke also triggers creation of the factory and
            // channel.
            var result = method.Invoke(Channel, parameters);

            // These are parameters marked as out
            var outParams = (from p in method.GetParameters() where p.IsOut || p.ParameterType.IsByRef select p);
            // MethodInfo.Invoke copies out and ref values back into the parameters array, so they
            // are read from there by position. Example: string Get(int id, out int count) called
            // with {5, null} yields {result, parameters[1]}.
            var outResults = from op in outParams select parameters[op.Position];

            // The return value always comes first, followed by the out values in declaration
            // order.
            return Import((new object[] { result }).Concat(outResults).ToArray());

        }

        public Task<object[]> InvokeTaskAsync(string methodName, params object[] parameters)
        {
            // Wraps the Begin/End pair in a task; no callback or state is passed to BeginInvoke.
            return Task.Factory.FromAsync(BeginInvoke(methodName, parameters, null, null), EndInvoke);
        }

        /// <summary>
        /// The results of Invoke are dropped, and the callback is called with null once the task
        /// ends.
        /// </summary>
        public void InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback)
        {
            Task<object[]> task = Do.Later(() => Invoke(methodName, parameters), Cancel.Token);
            task.ContinueWith((t) => callback(null), Cancel.Token);
        }

        /// <summary>
        /// Same as the overload above, except that userState is passed to the callback.
        /// </summary>
        public void InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback, object userState)
        {
            Task<object[]> task = Do.Later(() => Invoke(methodName, parameters), Cancel.Token);
            task.ContinueWith((t) => callback(userState), Cancel.Token);
        }

        /// <summary>
        /// userState is ignored; cancelling the shared source affects every pending call on this
        /// proxy, not just one.
        /// </summary>
        public void CancelAsync(object userState)
        {
            Abort();
        }

    }
}
