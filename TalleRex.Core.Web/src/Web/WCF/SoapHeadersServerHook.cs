/*
 * Moves SOAP header values between WCF messages and members of the service instance. Hook scans
 * each operation's method for SoapHeader attributes. It maps each action string to its in and out
 * header lists, creates one SoapHeaderHelper per header type, and registers a single inspector.
 * AfterReceiveRequest copies incoming header values into matching public properties or fields of
 * the service object and returns the action. WCF passes that action to BeforeSendReply, which
 * reads the out members into the reply headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace TalleRex.Core.Web.WCF
{
    internal class SoapHeadersServerHook : IDispatchMessageInspector, IChannelInitializer, IExtension<IContextChannel>
    {

        /// <summary>
        /// Holds one helper per header type, shared by every operation using that type. A lookup
        /// throws for a type that Hook did not register.
        /// </summary>
        Dictionary<Type, SoapHeaderHelper> shHelpers;

        /// <summary>
        /// This private class is used to keep a list of the SoapHeader attributes that
        /// are defined for each operation
        /// </summary>
        private class OperationHeaders
        {
            /// <summary>
            /// Holds the attributes whose direction includes In. An attribute marked both ways sits
            /// in both lists.
            /// </summary>
            public List<SoapHeaderAttribute> In = new List<SoapHeaderAttribute>();
            public List<SoapHeaderAttribute> Out = new List<SoapHeaderAttribute>();
        }

        /// <summary>
        /// Keyed by the action string built in Hook. Operations without SoapHeader attributes have
        /// no entry and pass through untouched.
        /// </summary>
        Dictionary<string, OperationHeaders> headersFromAction;

        internal Hashtable Headers = new Hashtable();

        private SoapHeadersServerHook(Dictionary<string, OperationHeaders> headersFromAction, Dictionary<Type, SoapHeaderHelper> soapHelpers)
        {
            this.headersFromAction = headersFromAction;
            this.shHelpers = soapHelpers;
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            OperationHeaders headers = null;
            // A request whose action has no entry, or has no in headers, leaves the service
            // instance unchanged.
            if (this.headersFromAction.TryGetValue(request.Headers.Action, out headers))
            {
                if (headers.In.Count > 0)
                {
                    object instance = instanceContext.GetServiceInstance();
                    Type t = instance.GetType();

                    foreach (SoapHeaderAttribute sha in headers.In)
                    {
                        SoapHeaderHelper helper = this.shHelpers[sha.Type];
                        object value = helper.GetInputHeader(sha.MemberName);

                        // A public property and a public field of that name are both set if
                        // present. A name matching neither is skipped, though the helper is still
                        // asked for the value.
                        var prop = t.GetProperty(sha.MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                        if (prop != null)
                            prop.SetValue(instance, value, new object[] { });
                        var field = t.GetField(sha.MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                        if (field != null)
                            field.SetValue(instance, value);
                    }
                }
            }

            // The action becomes the correlation state that WCF hands to BeforeSendReply, which
            // casts it back to string for the same lookup.
            return request.Headers.Action;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            OperationHeaders headers = null;
            if (this.headersFromAction.TryGetValue((string)correlationState, out headers))
            {
                if (headers.Out.Count > 0)
                {
                    // BeforeSendReply receives no instance context, so the instance comes from the
                    // current operation context.
                    object instance = OperationContext.Current.InstanceContext.GetServiceInstance();
                    Type t = instance.GetType();

                    foreach (SoapHeaderAttribute sha in headers.Out)
                    {
                        object value = null;
                        var prop = t.GetProperty(sha.MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                        if (prop != null)
                            value = prop.GetValue(instance, new object[] { });
                        var field = t.GetField(sha.MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                        // A property wins over a field of the same name. When neither exists,
                        // nothing is added to the reply.
                        if (prop == null && field != null)
                            value = field.GetValue(instance);

                        if (prop != null || field != null)
                        {
                            SoapHeaderHelper helper = this.shHelpers[sha.Type];
                            helper.AddHeader(sha.MemberName, value, reply.Headers);
                        }
                    }
                }
            }
        }

        internal static void Hook(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
            Dictionary<string, OperationHeaders> operationHeaders = new Dictionary<string, OperationHeaders>();
            Dictionary<Type, SoapHeaderHelper> soapHelpers = new Dictionary<Type, SoapHeaderHelper>();

            foreach (OperationDescription op in contractDescription.Operations)
            {
                // Operations without a synchronous method are skipped, so their attributes are
                // never read.
                if (op.SyncMethod == null)
                    continue;
                SoapHeaderAttribute[] attrs = (SoapHeaderAttribute[])op.SyncMethod.GetCustomAttributes(typeof(SoapHeaderAttribute), false);
                if (attrs.Length > 0)
                {
                    OperationHeaders headers = new OperationHeaders();
                    string contractNamespace = contractDescription.Namespace;
                    if (!contractNamespace.EndsWith("/"))
                        contractNamespace += "/";
                    // Must equal the incoming request action. For example, namespace "ns",
                    // contract "Calc" and operation "Add" give "ns/Calc/Add", with the slash added
                    // only when missing.
                    string action = contractNamespace + contractDescription.Name + "/" + op.Name;

                    foreach (SoapHeaderAttribute a in attrs)
                    {
                        // Stores the resolved header type on the attribute itself, and
                        // request-time code uses it as the helper key.
                        a.Type = a.GetHeaderType(op);

                        if ((a.Direction & SoapHeaderDirection.In) == SoapHeaderDirection.In)
                            headers.In.Add(a);
                        if ((a.Direction & SoapHeaderDirection.Out) == SoapHeaderDirection.Out)
                            headers.Out.Add(a);

                        if (!soapHelpers.ContainsKey(a.Type))
                            soapHelpers.Add(a.Type, new SoapHeaderHelper(a.Type));
                    }
                    // A second operation producing the same action makes Add throw.
                    operationHeaders.Add(action, headers);
                }
            }

            var serviceHook = new SoapHeadersServerHook(operationHeaders, soapHelpers);

            dispatchRuntime.MessageInspectors.Add(serviceHook);
        }


        #region IChannelInitializer Members

        /// <summary>
        /// Registers this hook as an extension of the channel. Attach and Detach below do nothing.
        /// </summary>
        void IChannelInitializer.Initialize(IClientChannel channel)
        {
            channel.Extensions.Add(this);
        }

        #endregion

        #region IExtension<IContextChannel> Members

        void IExtension<IContextChannel>.Attach(IContextChannel owner)
        {
        }

        void IExtension<IContextChannel>.Detach(IContextChannel owner)
        {
        }

        #endregion

    }
}
