/*
 * Lets configuration files attach NewtonsoftJsonBehavior as a named behavior extension. It also
 * supplies a content-type mapper that reports every content type as Raw, so request bodies reach
 * the service as raw streams.
 */
namespace TalleRex.Core.Web.WCF
{
    public class NewtonsoftJsonBehaviorExtension : System.ServiceModel.Configuration.BehaviorExtensionElement
    {
        public override System.Type BehaviorType
        {
            get { return typeof(NewtonsoftJsonBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new NewtonsoftJsonBehavior();
        }
    }

    public class NewtonsoftJsonContentTypeMapper : System.ServiceModel.Channels.WebContentTypeMapper
    {
        public override System.ServiceModel.Channels.WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            return System.ServiceModel.Channels.WebContentFormat.Raw;
        }
    }
}
