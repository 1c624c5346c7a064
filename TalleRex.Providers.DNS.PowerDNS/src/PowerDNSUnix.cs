/*
 * Reports PowerDNS as installed only on non-Windows hosts where pdns_server --version names
 * PowerDNS and the config launches gmysql; the config check also follows include-dir for
 * /etc/pdns/pdns.conf.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Core;

namespace TalleRex.Providers.DNS
{
	public class PowerDNSUnix : PowerDNS
	{
		public bool CheckConfForMySql(string path)
		{
			if (!Files.Exists(path)) return false;

			var content = Files.LoadText(path);

			// The lookbehind rejects a match with a '#' earlier on its line, so commented-out
			// settings are ignored.
			if (Regex.IsMatch(content, "(?<!#[^\\r\\n]+)launch\\s*=\\s*gmysql")) return true;

			if (path == "/etc/pdns/pdns.conf")
			{
				var match = Regex.Match(content, "(?<!#[^\\r\\n]+)include-dir\\s*=\\s*(?<dir>[^\\r\\n]+)");

				if (match.Success)
				{
					var dir = match.Groups["dir"].Value;

					if (Files.DirectoryExists(dir))
						return Files.All(Paths.Combine(dir, "*.conf")).Any(file => CheckConfForMySql(file));
				}
			}

			return false;
		}

		public override bool IsInstalled()
		{
			if (!Runtime.IsWindows)
			{
				var proc_output = this.Shell.Execute("pdns_server", "--version");

				// The output must contain "PowerDNS" followed later by digits or dots.
				if (Regex.IsMatch(proc_output, ".*PowerDNS.*(?<version>[0-9.]+)"))
				{
					// check powerDNS MySQL backend installed
					if (!CheckConfForMySql("/etc/powerdns/pdns.conf"))
					{
						Log.WriteWarning("PowerDNS MySQL backend not installed! Please install PowerDNS MySQL backend.");
						return false;
					}

					return true;
				}
			}

			return false;
		}
	}
}
