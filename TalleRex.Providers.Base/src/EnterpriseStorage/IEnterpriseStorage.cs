namespace TalleRex.Providers.EnterpriseStorage
{
	using System.Security;

	using TalleRex.Providers.Web;

	using Microsoft.Win32;

	/// <summary>
	/// Logical structure represents service methods
	/// </summary>
	public interface IEnterpriseStorage
	{
		/// <summary>
		/// Makes call to powershell set-foldertarget cmdlet
		/// Sets web dav settings for folder
		/// </summary>
		/// <param name="organizationId">Organization id. Must be the same with user password.</param>
		/// <param name="folder">Organization folder</param>
		/// <param name="storageDomain">Storage domain (already stored)</param>
		/// <param name="rules">Web dav rules</param>
		/// <returns>Success of operation</returns>
		bool SetFolderWebDavRules(
			string organizationId,
			string folder,
			string storageDomain,
			WebDavFolderRule[] rules);

		/// <summary>
		/// Makes call to powershell get-foldertarget cmdlet
		/// Gets web dav settings for folder
		/// </summary>
		/// <param name="organizationId">Organization id</param>
		/// <param name="folder">Organization folder</param>
		/// <param name="storageDomain">Storage domain (already stored)</param>
		/// <returns>Folder dav rules</returns>
		WebDavFolderRule[] GetFolderWebDavRules(
			string organizationId,
			string folder,
			string storageDomain);

		/// <summary>
		/// Provider run server check function
		/// Check if file services installed on remote server
		/// </summary>
		bool CheckFileServicesInstallation();

		/// <summary>
		/// Move tenant (organization) folder
		/// To the new location
		/// </summary>
		void MoveFolder(string oldPath, string newPath);

        /// <summary>
        /// Check for site exists.
        /// </summary>
        bool SiteExists(string siteId);

        /// <summary>
        /// Check if site has virtual directory.
        /// </summary>
        bool VirtualDirectoryExists(string siteId, string directoryName);

        /// <summary>
        /// Delete site virtual directory.
        /// </summary>
        void DeleteVirtualDirectory(string siteId, string directoryName);
	}
}
