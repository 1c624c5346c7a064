/*
 * The XML counterpart of the JSON behavior, derived straight from WebHttpBehavior. It sets the
 * same wrapped-request, fault and help options and writes XML by default. Query-string parameters
 * still go through the JSON-based converter, so URL values without a TypeConverter are read as
 * JSON.
 */
using System.ComponentModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace TalleRex.Core.Web.WCF
{
    public class BRILALINWebXmlBehavior : WebHttpBehavior
    {
        public BRILALINWebXmlBehavior()
        {
            AutomaticFormatSelectionEnabled = false;
            FaultExceptionEnabled = true;
            HelpEnabled = true;

            DefaultBodyStyle = WebMessageBodyStyle.WrappedRequest;
            DefaultOutgoingRequestFormat = WebMessageFormat.Xml;
            DefaultOutgoingResponseFormat = WebMessageFormat.Xml;
        }

        protected override System.ServiceModel.Dispatcher.QueryStringConverter GetQueryStringConverter(System.ServiceModel.Description.OperationDescription operationDescription)
        {
            return new BRILALINJsonQueryStringConverter();
        }
    }
}
