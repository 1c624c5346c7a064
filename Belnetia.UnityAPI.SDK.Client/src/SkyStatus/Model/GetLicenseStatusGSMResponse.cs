/*
 * Empty subclass of KeycodeUsageResult with no members of its own.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetLicenseStatusGSMResponse : KeycodeUsageResult
    {
    }
}
