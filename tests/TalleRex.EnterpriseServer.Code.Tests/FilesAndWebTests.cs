using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.WebServers;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class FilesAndWebTests
    {
        // A hosting space (id 7) whose OS service (id 9) keeps its homes under C:\Home and which has no storage-space folder.
        public class SpaceStandIn : global::System.Reflection.DispatchProxy
        {
            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args) => method.Name switch
            {
                nameof(IPackageController.GetPackageServiceId) => 9,
                nameof(IServerController.GetServiceSettings) => new global::System.Collections.Specialized.StringDictionary { { "UsersHome", @"C:\Home" } },
                nameof(IOrganizationFoldersManager.GetPackageFolder) => null,
                _ => throw new NotSupportedException(method.Name),
            };
        }

        private static FilesController Files()
        {
            return new FilesController(null, null,
                new Defer<IPackageController>(() => global::System.Reflection.DispatchProxy.Create<IPackageController, SpaceStandIn>()),
                new Defer<IServerController>(() => global::System.Reflection.DispatchProxy.Create<IServerController, SpaceStandIn>()),
                null, null,
                new Defer<IOrganizationFoldersManager>(() => global::System.Reflection.DispatchProxy.Create<IOrganizationFoldersManager, SpaceStandIn>()));
        }

        [Fact]
        public void A_space_without_a_storage_space_folder_lives_under_its_OS_services_users_home_and_paths_stay_inside_it()
        {
            var files = Files();

            Assert.Equal(@"C:\Home\7", files.GetPackageFolder(7, null).Path);
            Assert.Null(files.GetPackageFolder(7, true));
            Assert.StartsWith(@"C:\Home\7", files.GetFullPackagePath(7, null, @"\site\index.html"));
        }

        [Fact]
        public void A_random_string_is_added_to_a_site_name_only_when_the_web_policy_asks_for_it()
        {
            var web = new WebServerController(null, null, null, null, null, null, null, null, null, null, null);
            var policy = new UserSettings();

            Assert.Equal("shop", web.GetRandDomainName("shop", policy));

            policy["AddRandomDomainString"] = "True";
            Assert.Matches("^shop-[a-z0-9]{8}$", web.GetRandDomainName("shop", policy));
        }
    }
}
