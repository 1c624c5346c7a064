/*
 * Defines the product's Chocolatey package, whose ProductId equals
 * TalleRexInstaller.TalleRexPackageId, and a Chocolatey installer that reports Choco as its
 * default installer. Its Open(Installers) overload throws NotSupportedException for every
 * argument.
 */
using TalleRex.CoreBase.OS.Launch.Admin;
using TalleRex.CoreBase.OS.Runtime;
using TalleRex.Core.Web.TestTools;
using System;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Extensions;

namespace TalleRex.Core
{
    /// <summary>
    /// ProductId must match TalleRexPackageId, because Upgrade uses the id while Install and
    /// Uninstall use this package.
    /// </summary>
    public class TalleRexChocoPackage : InstallerPackage
    {
        public TalleRexChocoPackage() : base() {
            ProductId = "tallerex20";
        }
    }

    public class ChocolateyInstaller : PackageInstaller, IPackageInstaller, IOSShell, IShellOutput
    {
        public ChocolateyInstaller() : base() { }

        public ChocolateyInstaller(IOSShell shell) : base(shell) { }

        public virtual string CurrentDirectory { get; set; }

        public IPackageInstaller Open(Installers installer) { throw new NotSupportedException(); }

        public override Installers DefaultInstaller => Installers.Choco;
    }
}
