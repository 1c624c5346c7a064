using System;
using System.Collections.Generic;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // OrganizationController: an archive file is read from the storage space of the organization's folder that holds its path;
    // the active user requests switch is a system setting.
    public class OrganizationControllerArchiveFilesTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        [Fact]
        public void Archive_file_size_is_asked_of_the_space_whose_folder_holds_the_path()
        {
            var folders = Fake<ICynedexCloudFoldersController>((name, args) => (FolderType?)args[1] switch
            {
                FolderType.Archive => new List<StorageSpaceFolder> { new() { StorageSpaceId = 4, UncPath = @"\\fs1\acme\Archive" } },
                FolderType.PstLibrary => new List<StorageSpaceFolder> { new() { StorageSpaceId = 9, UncPath = @"\\FS2\acme\Pst\" } },
                _ => null
            }, out _);
            var spaces = Fake<ICynedexStorageSpacesController>((name, args) =>
                name == nameof(ICynedexStorageSpacesController.GetArchiveFileInfo) && (int)args[0] == 9 ? new SystemFile { Size = 1234 } : null, out var spaceCalls);
            var services = Fake<IServiceProvider>((name, args) => (Type)args[0] == typeof(ICynedexStorageSpacesController) ? spaces : null, out _);
            var controller = new OrganizationController(null, null, null, services, null, null, null, null, null, null, null, null, null, null, null,
                new Defer<ICynedexCloudFoldersController>(() => folders), null, null);

            Assert.Equal(1234, controller.GetLocalArchiveFileSize(5, @"\\fs2\acme\Pst\ediscovery-results\r.pst"));
            Assert.Equal(@"\\fs2\acme\Pst\ediscovery-results\r.pst", spaceCalls.Calls[0].Args[1]);
            Assert.Null(controller.GetLocalArchiveFileSize(5, @"\\fs3\other\r.pst"));
            Assert.Single(spaceCalls.Calls);
        }

        [Fact]
        public void Pending_active_user_requests_are_on_only_when_the_system_setting_says_so()
        {
            SystemSettings stored = null;
            var system = Fake<ISystemController>((name, args) => (string)args[0] == SystemSettings.PENDING_ACTIVE_USER_REQUESTS_SETTINGS ? stored : null, out _);
            var controller = new OrganizationController(null, null, null, null, null, null, null, null, null, null, null,
                new Defer<ISystemController>(() => system), null, null, null, null, null, null);

            Assert.False(controller.IsPendingActiveUserRequestsEnabled());
            stored = new SystemSettings { SettingsArray = new[] { new[] { SystemSettings.PENDING_ACTIVE_USER_REQUESTS_ENABLED, "True" } } };
            Assert.True(controller.IsPendingActiveUserRequestsEnabled());
        }
    }
}
