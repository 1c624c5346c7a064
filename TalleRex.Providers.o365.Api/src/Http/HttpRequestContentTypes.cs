/*
 * Groups media-type strings under their top-level type, so that Application.Json reads as
 * "application/json".
 */
namespace TalleRex.Providers.o365.Api.Http
{
    public class HttpRequestContentTypes
    {
        public class Application
        {
            public const string UrlEncoded = "application/x-www-form-urlencoded";
            public const string Json = "application/json";
        }
    }
}
