/*
 * Holds the media types and the custom HTTP header name that the SOAP client and server protocols
 * share.
 */
namespace TalleRex.Core.Web
{
    public class Soap
    {
        // https://www.w3.org/TR/soap12-part0/#L13394
        // https://www.w3.org/TR/SOAP-bindings/
        public const string ContentType = "application/soap+xml";
        public const string ContentType11 = "text/xml";

        public const string ServerInfoHashHeader = "X-TalleRex-ServerInfoHash";
    }
}
