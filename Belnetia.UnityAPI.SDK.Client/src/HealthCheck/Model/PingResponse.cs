namespace Belnetia.UnityAPI.SDK.Client.HealthCheck.Model
{
    /// <summary>
    /// UnityAPIServer implementation PingResponse.
    /// </summary>
    public class PingResponse : UnityAPIResponse
    {
    }
}
