using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.StorageSpaces;
using Xunit;

namespace TalleRex.Providers.Windows.Tests
{
    /// <summary>
    /// Windows2019 (on Windows2016's rules) with the runspace replaced by a recorder: each command
    /// the provider builds is kept, and the answer comes from the test.
    /// </summary>
    internal class RecordedS2D : Windows2019
    {
        public readonly List<Command> Commands = new List<Command>();
        public readonly List<string[]> Scripts = new List<string[]>();
        public Func<Command, object[]> Answer = c => new object[0];
        public Func<Command, object[]> Errors = c => new object[0];

        protected override Runspace OpenRunspace() => null;

        protected override Runspace OpenRemoteRunspace(string remoteServer) => null;

        protected override void CloseRunspace(Runspace runspace)
        {
        }

        protected override Collection<PSObject> ExecuteCommandReturnErrors(Runspace runspace, Command command, out object[] errors)
        {
            Commands.Add(command);
            errors = Errors(command);
            return new Collection<PSObject>(Answer(command).Select(o => new PSObject(o)).ToList());
        }

        protected override Collection<PSObject> ExecuteScript(string[] scriptLines)
        {
            Scripts.Add(scriptLines);
            return new Collection<PSObject>();
        }

        public object Parameter(Command command, string name) =>
            command.Parameters.FirstOrDefault(p => p.Name == name)?.Value;

        public bool HasParameter(Command command, string name) =>
            command.Parameters.Any(p => p.Name == name);
    }

    public class StorageSpacesDirectTests
    {
        private static ErrorRecord Error(string id) =>
            new ErrorRecord(new Exception(id), id, ErrorCategory.NotSpecified, null);

        [Fact]
        public void TieredClusterVolumeIsCreatedWithTierSizesAndNoAccessPath()
        {
            var provider = new RecordedS2D();

            provider.CreateVolume("vol1", true, "CSVFS_ReFS", "S2D on cluster", "100GB,900GB", "Performance,Capacity");

            var newVolume = provider.Commands.Single();
            Assert.Equal("New-Volume", newVolume.CommandText);
            Assert.Equal("vol1", provider.Parameter(newVolume, "FriendlyName"));
            Assert.Equal("S2D on cluster", provider.Parameter(newVolume, "StoragePoolFriendlyName"));
            Assert.Equal("100GB,900GB", provider.Parameter(newVolume, "StorageTierSizes"));
            Assert.Equal("Performance,Capacity", provider.Parameter(newVolume, "StorageTierFriendlyNames"));
            Assert.False(provider.HasParameter(newVolume, "Size"));
            Assert.False(provider.HasParameter(newVolume, "AccessPath"));
        }

        [Fact]
        public void DriveLetterInUseMovesOnToTheNextFreeLetter()
        {
            var provider = new RecordedS2D
            {
                Answer = c => c.CommandText == "Get-Volume" ? new object[] { new { DriveLetter = "C" }, new { DriveLetter = "D" } } : new object[0],
                Errors = c => c.CommandText == "New-Volume" && (string)c.Parameters.First(p => p.Name == "AccessPath").Value == "E:"
                    ? new object[] { Error("StorageWMI 42002,New-Volume") }
                    : new object[0]
            };

            provider.CreateVolume("data", false, "NTFS", "pool", "50GB", "Mirror");

            var attempts = provider.Commands.Where(c => c.CommandText == "New-Volume").ToList();
            Assert.Equal(new[] { "E:", "F:" }, attempts.Select(c => provider.Parameter(c, "AccessPath")));
            Assert.Equal("50GB", provider.Parameter(attempts[1], "Size"));
            Assert.Equal("Mirror", provider.Parameter(attempts[1], "ResiliencySettingName"));
        }

        [Fact]
        public void OtherVolumeErrorsStopTheCreation()
        {
            var provider = new RecordedS2D
            {
                Errors = c => c.CommandText == "New-Volume" ? new object[] { Error("StorageWMI 40001,New-Volume") } : new object[0]
            };

            var ex = Assert.Throws<Exception>(() => provider.CreateVolume("data", false, "NTFS", "pool", "50GB", "Mirror"));

            Assert.StartsWith("CreateVolume error(s)", ex.Message);
            Assert.Single(provider.Commands, c => c.CommandText == "New-Volume");
        }

        [Fact]
        public void AVolumeThatNoFreeLetterTakesIsReportedAsNotCreated()
        {
            var provider = new RecordedS2D
            {
                Errors = c => c.CommandText == "New-Volume" ? new object[] { Error("StorageWMI 42002,New-Volume") } : new object[0]
            };

            var ex = Assert.Throws<Exception>(() => provider.CreateVolume("data", false, "NTFS", "pool", "50GB", "Mirror"));

            Assert.StartsWith("Can't find a drive letter", ex.Message);
            Assert.Equal(23, provider.Commands.Count(c => c.CommandText == "New-Volume"));
        }

        [Fact]
        public void VolumesAreListedWithTheFileSystemNamesGetVolumeReports()
        {
            var provider = new RecordedS2D
            {
                Answer = c => c.CommandText == "Get-Volume" ? new object[]
                {
                    new { FileSystemLabel = "Data", FileSystemType = "ReFS" },
                    new { FileSystemLabel = "System", FileSystemType = "NTFS" },
                    new { FileSystemLabel = "Csv1", FileSystemType = "CSVFS_ReFS" }
                } : new object[0]
            };

            var volumes = provider.GetVolume("*");

            Assert.Equal("*", provider.Parameter(provider.Commands.Single(), "FriendlyName"));
            Assert.Equal(new[] { "Data ReFS", "System NTFS", "Csv1 CSVFS_ReFS" }, volumes.Select(v => v.FriendlyName + " " + v.FileSystemType));
        }

        [Fact]
        public void VolumeTiersNeedOnePerformanceAndOneCapacityTier()
        {
            var provider = new RecordedS2D
            {
                Answer = c => (string)c.Parameters.First(p => p.Name == "FriendlyName").Value == "vol-Performance"
                    ? new object[] { new { FriendlyName = "vol-Performance", Size = 10L } }
                    : new object[0]
            };

            var ex = Assert.Throws<Exception>(() => provider.GetVolumeStorageTiers("vol"));

            Assert.Contains("vol-Capacity", ex.Message);
        }

        [Fact]
        public void RenameTouchesOnlyExistingTiersAndQuotesTheClusterResourceName()
        {
            var provider = new RecordedS2D
            {
                Answer = c =>
                {
                    switch (c.CommandText)
                    {
                        case "Get-StorageTier": return new object[] { new { FriendlyName = "O'Neil-Performance" } };
                        case "Get-Volume": return new object[] { new { FileSystemLabel = "New'Name", FriendlyName = "New'Name" } };
                        case "Get-ClusterResource": return new object[] { new { Name = "Cluster Virtual Disk (O'Neil)" } };
                        default: return new object[0];
                    }
                }
            };

            provider.RenameVolume("O'Neil", "New'Name");

            var tierRenames = provider.Commands.Where(c => c.CommandText == "Set-StorageTier").ToList();
            Assert.Equal("New'Name-Performance", provider.Parameter(tierRenames.Single(), "NewFriendlyName"));
            Assert.Contains(provider.Commands, c => c.CommandText == "Set-VirtualDisk" && (string)provider.Parameter(c, "NewFriendlyName") == "New'Name");
            Assert.Equal(
                "(Get-ClusterResource -Name 'Cluster Virtual Disk (O''Neil)').Name = 'Cluster Virtual Disk (New''Name)'",
                provider.Scripts.Single().Single());
        }

        [Fact]
        public void ClusterStoragePathFallsBackWhenTheShareIsMissing()
        {
            var withShare = new RecordedS2D
            {
                Answer = c => c.CommandText == "Get-SmbShare" ? new object[] { new { Path = @"D:\ClusterStorage" } } : new object[0]
            };
            var withoutShare = new RecordedS2D
            {
                Errors = c => c.CommandText == "Get-SmbShare" ? new object[] { Error("MSFT_SmbShare not found") } : new object[0]
            };

            Assert.Equal(@"D:\ClusterStorage", withShare.GetClusterStoragePath());
            Assert.Equal(@"C:\ClusterStorage", withoutShare.GetClusterStoragePath());
            Assert.Equal("ClusterStorage$", withoutShare.Parameter(withoutShare.Commands.Single(), "Name"));
        }

        [Fact]
        public void AFolderIsSharedOnItsFileServerWithEachAccountsStrongestAccess()
        {
            var provider = new RecordedS2D();

            var share = ((IStorageSpace)provider).ShareFolder("fs1", @"D:\Spaces\org1", "org1$", new[]
            {
                new SharePermission { Name = @"org1\admins", FullButNtfsRead = true, Read = true },
                new SharePermission { Name = @"org1\users", Change = true, Read = true }
            });

            var newShare = provider.Commands.Single(c => c.CommandText == "New-SmbShare");
            Assert.Equal(@"D:\Spaces\org1", provider.Parameter(newShare, "Path"));
            Assert.Equal(new[] { @"org1\admins" }, provider.Parameter(newShare, "FullAccess"));
            Assert.Equal(new[] { @"org1\users" }, provider.Parameter(newShare, "ChangeAccess"));
            Assert.False(provider.HasParameter(newShare, "ReadAccess"));
            Assert.Equal(@"\\fs1\org1$", share.UncPath);
        }
    }
}
