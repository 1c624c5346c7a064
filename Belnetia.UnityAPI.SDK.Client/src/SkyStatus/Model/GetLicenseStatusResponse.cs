/*
 * Another empty KeycodeUsageResult subclass, the same shape as GetLicenseStatusGSMResponse.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetLicenseStatusResponse : KeycodeUsageResult
    {
    }
}
