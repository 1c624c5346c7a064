// The provider that the database registers as "Microsoft Hyper-V 2022"
// (TalleRex.EnterpriseServer.DataBase's Migration3370, type name from Migration4038), with the 2019 behaviour and editor.
using TalleRex.Core;

namespace TalleRex.Providers.Virtualization.HyperV
{
    public class HyperV2022 : HyperV2019
    {
        /// <summary>Matches only Windows 2022, as HyperV2019 matches only its own version.</summary>
        public override bool IsInstalled()
        {
            return Runtime.OS.WindowsVersion == WindowsVersions.Windows2022;
        }
    }
}
