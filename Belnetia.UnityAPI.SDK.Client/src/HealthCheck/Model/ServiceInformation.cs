namespace Belnetia.UnityAPI.SDK.Client.HealthCheck.Model
{
    /// <summary>
    /// UnityAPIServer implementation ServiceInformation.
    /// </summary>
    public class ServiceInformation : VersionDetails
    {
    }
}
