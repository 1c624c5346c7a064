/*
 * An operation selector whose SelectOperation only passes the message and uriMatched through to
 * WebHttpDispatchOperationSelector, so URI matching works exactly as in the base class.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web.UI;
using TalleRex.Extensions;

namespace TalleRex.Core.Web.WCF
{
    public class BRILALINWebHttpDispatchOperationSelector : WebHttpDispatchOperationSelector
    {
        protected override string SelectOperation(ref System.ServiceModel.Channels.Message message, out bool uriMatched)
        {
            return base.SelectOperation(ref message, out uriMatched);
        }
    }
}
