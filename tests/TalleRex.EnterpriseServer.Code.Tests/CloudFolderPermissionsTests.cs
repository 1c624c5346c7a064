using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.OS;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Cloud folder permissions are the folders' NTFS entries as the agent reads and sets them: a user's drives are its
    // personal folder and the shared folders that name it or its groups; taking an account's access away writes the rest back.
    public class CloudFolderPermissionsTests
    {
        private static T Fake<T>(Func<string, object[], object> answer, out SchedulerTasks2Tests.Answering calls)
        {
            T fake = global::System.Reflection.DispatchProxy.Create<T, SchedulerTasks2Tests.Answering>();
            calls = (SchedulerTasks2Tests.Answering)(object)fake;
            calls.Answer = answer;
            return fake;
        }

        private static StorageSpaceFolder Folder(int id, string name, FolderType type) => new StorageSpaceFolder
            { Id = id, Name = name, Path = @"D:\Shares\acme\" + name, UncPath = @"\\fs1\acme-" + name, StorageSpaceId = 4, ItemID = 7, FolderType = type };

        private static DataTable Table(IEnumerable<StorageSpaceFolder> folders)
        {
            var table = new DataTable();
            foreach (var (name, type) in new[] { ("Id", typeof(int)), ("Name", typeof(string)), ("Path", typeof(string)), ("UncPath", typeof(string)),
                         ("StorageSpaceId", typeof(int)), ("ItemID", typeof(int)), ("FolderType", typeof(int)) })
                table.Columns.Add(name, type);
            foreach (var f in folders)
                table.Rows.Add(f.Id, f.Name, f.Path, f.UncPath, f.StorageSpaceId, f.ItemID, (int)f.FolderType);
            return table;
        }

        [Fact]
        public void A_users_drives_are_its_personal_folder_and_the_shared_folders_naming_it_or_its_groups()
        {
            var shared = new[] { Folder(1, "Sales", FolderType.System), Folder(2, "Finance", FolderType.System), Folder(3, "Legal", FolderType.System), Folder(4, "Board", FolderType.System) };
            var data = Fake<IDataProvider>((name, args) => name switch
            {
                nameof(IDataProvider.GetEnterpriseFoldersFast) => new DataSet { Tables = { new DataTable(), Table(shared) } },
                nameof(IDataProvider.GetStorageSpaceFoldersByAccountId) => Table(new[] { Folder(5, "ann-home", FolderType.HomeFolder) }).CreateDataReader(),
                nameof(IDataProvider.GetEnterpriseFolder) => shared.FirstOrDefault(f => f.Name == (string)args[1]),
                _ => null
            }, out _);
            var spaces = Fake<ICynedexStorageSpacesController>((name, args) => name switch
            {
                nameof(ICynedexStorageSpacesController.GetFolderNtfsPermissions) => ((string)args[1]).EndsWith("Legal")
                    ? throw new InvalidOperationException("agent unreachable")
                    : ((string)args[1]).EndsWith("Sales") ? new[] { new UserPermission { AccountName = "ann", Write = true }, new UserPermission { AccountName = "Administrators", Write = true } }
                    : ((string)args[1]).EndsWith("Finance") ? new[] { new UserPermission { AccountName = "fin", Write = false }, new UserPermission { AccountName = "bob", Write = true } }
                    : new[] { new UserPermission { AccountName = "bob", Write = true } },
                nameof(ICynedexStorageSpacesController.SetFolderNtfsPermissions) => new TalleRex.Providers.Base.ResultObjects.ResultObject { IsSuccess = true },
                _ => null
            }, out var spaceCalls);
            var organizations = Fake<IOrganizationController>((name, args) => name switch
            {
                nameof(IOrganizationController.GetAccountByUserPrincipalName) => new OrganizationUser { AccountId = 12, ItemId = 7, AccountName = "ann" },
                nameof(IOrganizationController.GetSecurityGroupsByMember) => new[] { new ExchangeAccount { AccountId = 20 } },
                nameof(IOrganizationController.SearchOrganizationAccounts) => (bool)args[4]
                    ? new List<ExchangeAccount> { new() { AccountId = 20, AccountName = "fin", AccountType = ExchangeAccountType.SecurityGroup } }
                    : new List<ExchangeAccount>
                    {
                        new() { AccountId = 12, AccountName = "ann", AccountType = ExchangeAccountType.User },
                        new() { AccountId = 13, AccountName = "bob", AccountType = ExchangeAccountType.User }
                    },
                _ => null
            }, out _);
            var tasks = Fake<ITaskManager>((name, args) => null, out _);
            var controller = new CynedexCloudFoldersController(data, tasks, null, null, new Defer<ICynedexStorageSpacesController>(() => spaces),
                new Defer<IOrganizationController>(() => organizations), null, null, null, null, null);

            var outcome = controller.GetUserFoldersWithErrors("ann@acme.test", false, null);

            Assert.Equal(new[] { ("ann-home", @"\\fs1\acme-ann-home"), ("Sales", @"\\fs1\acme-Sales"), ("Finance", @"\\fs1\acme-Finance") }, outcome.Folders.Select(f => (f.Name, f.Url)));
            Assert.Equal("Legal", Assert.Single(outcome.Errors).Name);

            Assert.True(controller.RemoveSharedFoldersAccess(7, new[] { "Finance" }, "BOB").IsSuccess);
            var set = spaceCalls.Calls.Single(c => c.Name == nameof(ICynedexStorageSpacesController.SetFolderNtfsPermissions));
            Assert.Equal(@"D:\Shares\acme\Finance", set.Args[1]);
            Assert.Equal(new[] { ("fin", false) }, ((UserPermission[])set.Args[2]).Select(p => (p.AccountName, p.Write)));
            var share = spaceCalls.Calls.Single(c => c.Name == nameof(ICynedexStorageSpacesController.UpdatePermission));
            Assert.Equal(new[] { ("fin", true) }, ((SharePermission[])share.Args[1]).Select(p => (p.Name, p.Read)));
        }
    }
}
