/*
 * Sets up a JSON web endpoint with wrapped request bodies, JSON outgoing formats, fault exceptions
 * and the help page on, and automatic format selection off. Query-string values are parsed by
 * BRILALINJsonQueryStringConverter, and operation selection is left to the base class.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace TalleRex.Core.Web.WCF
{
    public class BRILALINWebHttpBehavior : NewtonsoftJsonBehavior
    {
        public BRILALINWebHttpBehavior()
        {
            AutomaticFormatSelectionEnabled = false;
            FaultExceptionEnabled = true;
            HelpEnabled = true;

            DefaultBodyStyle = WebMessageBodyStyle.WrappedRequest;
            DefaultOutgoingRequestFormat = WebMessageFormat.Json;
            DefaultOutgoingResponseFormat = WebMessageFormat.Json;
        }

        protected override QueryStringConverter GetQueryStringConverter(OperationDescription operationDescription)
        {
            // A new converter is made for each operation, but they all share the static converter
            // cache.
            return new BRILALINJsonQueryStringConverter();
        }

        protected override System.ServiceModel.Dispatcher.WebHttpDispatchOperationSelector GetOperationSelector(ServiceEndpoint endpoint)
        {
            return base.GetOperationSelector(endpoint);
        }
    }
}
