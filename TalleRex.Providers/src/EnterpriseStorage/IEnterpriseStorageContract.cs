namespace TalleRex.Providers.EnterpriseStorage
{
	using System.ServiceModel;
	using System;
	
	
	/// <summary>
	/// Defines an enterprise storage provider service contract.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[ServiceContractAttribute(Namespace="http://elvilio/TalleRex/server/", Name="EnterpriseStorage")]
	[TalleRex.Core.Web.WCF.SoapHeadersAttribute()]
	public interface IEnterpriseStorageContract
	{
		
		/// <summary>
		/// Sets the web dav folder rules.
		/// </summary>
		/// <param name="organizationId">The organization id to assign rules by.</param>
		/// <param name="folder">The folder name to assign rules to.</param>
		/// <param name="storageDomain">The domain of storage, for which the web dav rules must be applied to.</param>
		/// <param name="rules">The webdav rules to apply.</param>
		/// <returns>Flag indicating if rules were set.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		bool SetFolderWebDavRules(string organizationId, string folder, string storageDomain, TalleRex.Providers.Web.WebDavFolderRule[] rules);
		
		/// <summary>
		/// Gets the web dav folder rules.
		/// </summary>
		/// <param name="organizationId">The organization id to get rules for.</param>
		/// <param name="folder">The folder immediate parent to get rules for.</param>
		/// <param name="storageDomain">The domain of storage, for which the web dav rules must be applied to.</param>
		/// <returns>An array of web dav folder rules.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		TalleRex.Providers.Web.WebDavFolderRule[] GetFolderWebDavRules(string organizationId, string folder, string storageDomain);
		
		/// <summary>
		/// Checks the file services installation on the storage server.
		/// </summary>
		/// <returns>Flag specifying that file services must be installed.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		bool CheckFileServicesInstallation();
		
		/// <summary>
		/// Moves the folder to another location on the remote storage server.
		/// </summary>
		/// <param name="oldPath">The current folder path.</param>
		/// <param name="newPath">The new location to be used for folder.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void MoveFolder(string oldPath, string newPath);
		
		/// <summary>
		/// Checks if the specific webdav site exists at this moment.
		/// </summary>
		/// <param name="siteId">The site id to check for.</param>
		/// <returns>Boolean flag indicating whether the webdav site exists.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		bool SiteExists(string siteId);
		
		/// <summary>
		/// Checks if the specific virtual directory exists at this moment.
		/// </summary>
		/// <param name="siteId">The virtual directory site id.</param>
		/// <param name="directory">The virtual directory name</param>
		/// <returns>Boolean flag indicating whether the virtual directory exists.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		bool VirtualDirectoryExists(string siteId, string directory);
		
		/// <summary>
		/// Deletes the virtual directory.
		/// </summary>
		/// <param name="siteId">The site id containing directory.</param>
		/// <param name="directory">The virtual directory name to delete.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void DeleteVirtualDirectory(string siteId, string directory);
	}
}
