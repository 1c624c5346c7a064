/*
 * Copies the package list of every configured Chocolatey source into the database. Each source is
 * read page by page, and each fetched package is then matched by name against that source's stored
 * packages. A package is added when it is absent and given the new version when the version
 * differs. Stored packages that the source no longer offers are left untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.RemoteDesktopServices.Chocolatey;

namespace TalleRex.EnterpriseServer
{
    public class ChocoPackagesSyncTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_CHOCO_PACKAGES_SYNC";

        public override void DoWork()
        {
            foreach (var src in RemoteDesktopServicesController.GetChocoSources())
            {
                var srcPackages = new List<ChocoPackage>();
                var start = 0;
                var top = 100;
                // Pages of 100 are requested until one comes back empty; with 250 packages,
                // requests start at 0, 100, 200 and 300, and the last one returns none.
                while (true)
                {
                    var pkgs = ChocoHelper.GetPackages(src.Url, start, top);
                    if (!pkgs.Any()) break;
                    srcPackages.AddRange(pkgs);
                    start += top;
                }

                var dbPackages = RemoteDesktopServicesController.GetChocoPackages(src.Id);

                foreach (var package in srcPackages)
                {
                    package.SourceId = src.Id;
                    var has = dbPackages.FirstOrDefault(x => x.Name == package.Name);
                    if (has == null)
                    {
                        //add
                        DataProvider.AddChocoPackage(package);
                    }
                    else if (has.Version != package.Version)
                    {
                        has.Version = package.Version;
                        DataProvider.UpdateChocoPackage(has);
                    }
                }
            }
        }
        
    }
}
