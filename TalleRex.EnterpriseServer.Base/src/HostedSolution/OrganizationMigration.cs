/*
 * Plain records used in space migration. SpaceMigrationFolder copies its fields from a SystemFile,
 * and SpaceMigrationWebsite copies its fields from a WebSite. The website record also records
 * whether the site's storage space and service ids equal the target ids passed to its constructor.
 * MigrationFolderStage only holds a folder id, a domain and a storage space id. None of these
 * types has logic beyond its constructors.
 */
using TalleRex.Providers.OS;
using TalleRex.Providers.Web;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class MigrationFolderStage
    {
        public int Id { get; set; }

        public int FolderId { get; set; }

        public string Domain { get; set; }

        public int StorageSpaceId { get; set; }
    }

	public class SpaceMigrationFolder
	{
		public SpaceMigrationFolder() { }

		public SpaceMigrationFolder(SystemFile folder)
		{
			Id = folder.Id;
			PackageId = folder.PackageId;
			Name = folder.Name;
			// Domain is lower-cased with the current culture's rules, so a null folder.Domain
			// throws NullReferenceException here.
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

		/// <summary>
		/// StepsDone is not set by the copying constructor, so it starts at 0.
		/// </summary>
		public int StepsDone { get; set; }
	}

	public class SpaceMigrationWebsite
	{
		public SpaceMigrationWebsite() { }

		/// <summary>
		/// Statuses compare the site's current storage space and service with the target ones;
		/// SameStorageSpace and SameService mean the site already uses the target.
		/// </summary>
		public SpaceMigrationWebsite(WebSite site, int storageSpaceId, int serviceId)
		{
			Id = site.Id;
			Name = site.Name;
			StorageSpaceId = site.StorageSpaceId;
			ContentPath = site.ContentPath;
			LogsPath = site.LogsPath;
			DataPath = site.DataPath;
			PackageId = site.PackageId;
			// Only ids are compared. For example, a site in space 3 with target 3 gives
			// SameStorageSpace, and a target of 4 gives DifferentStorageSpace.
			StorageStatus = site.StorageSpaceId == storageSpaceId ? WebsiteMigrationStorageStatus.SameStorageSpace : WebsiteMigrationStorageStatus.DifferentStorageSpace;
			ServiceStatus = site.ServiceId == serviceId ? WebsiteMigrationServiceStatus.SameService : WebsiteMigrationServiceStatus.DifferentService;
		}

		public int PackageId { get; set; }

		public int Id { get; set; }

		public string Name { get; set; }

		public int StorageSpaceId { get; set; }

		public string ContentPath { get; set; }

		public string LogsPath { get; set; }

		public string DataPath { get; set; }

		public WebsiteMigrationStorageStatus StorageStatus { get; set; }

		public WebsiteMigrationServiceStatus ServiceStatus { get; set; }
	}

}
