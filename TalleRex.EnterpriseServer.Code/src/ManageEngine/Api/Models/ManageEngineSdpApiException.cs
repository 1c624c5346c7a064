/*
 * HttpRequestException carrying the HTTP status plus the API's own status code and message, with
 * two flags that match specific pairs of the two codes.
 */
namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiException : HttpRequestException
{
    public int HttpStatusCode { get; }
    public long? MeStatusCode { get; }
    public string? MeMessage { get; }

    /// <summary>
    /// Both flags are false whenever MeStatusCode is null, because a null value never equals a
    /// number.
    /// </summary>
    public bool IsNotFound => HttpStatusCode == 404 && MeStatusCode == 4007;
    public bool IsUnauthorized => HttpStatusCode == 400 && MeStatusCode == 4001;

    public ManageEngineSdpApiException(int httpStatusCode, long? meStatusCode, string? meMessage, string message)
        : base(message)
    {
        HttpStatusCode = httpStatusCode;
        MeStatusCode = meStatusCode;
        MeMessage = meMessage;
    }
}
