/*
 * Two ints per entry, Period and Seen, both 0 when not set.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsagePeriodInfo
    {
        public int Period { get; set; }

        public int Seen { get; set; }
    }
}
