/*
 * Reports the Hyper-V provider as installed only on Windows 2016 or 2016 Core, and inherits
 * everything else from HyperV2012R2.
 */
using TalleRex.Core;

namespace TalleRex.Providers.Virtualization.HyperV
{
	public class HyperV2016 : HyperV2012R2
	{
		public HyperV2016() { }

        public override bool IsInstalled()
        {
            var value = Runtime.OS.WindowsVersion;
            return value == WindowsVersions.Windows2016 || value == WindowsVersions.Windows2016Core;
        }
    }
}
