/*
 * Copies a folder's id, package, name, domain, UNC path and storage space from a SystemFile,
 * leaving StepsDone for the caller to advance.
 */
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.OS;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    public class SpaceMigrationFolder
    {
        public SpaceMigrationFolder() { }

        public SpaceMigrationFolder(SystemFile folder)
        {
            Id = folder.Id;
            PackageId = folder.PackageId;
            Name = folder.Name;
            // Domain is lower-cased on copy, so the source folder's Domain must not be null.
            Domain = folder.Domain.ToLower();
            UncPath = folder.UncPath;
            StorageSpaceId = folder.StorageSpaceId;
        }

        public int Id { get; set; }

        public int PackageId { get; set; }

        public string Name { get; set; }

        public string Domain { get; set; }

        public string UncPath { get; set; }

        public int StorageSpaceId { get; set; }

        public int StepsDone { get; set; }
    }
}
