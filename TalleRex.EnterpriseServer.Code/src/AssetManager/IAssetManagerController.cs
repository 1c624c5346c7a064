/*
 * Contract for the asset catalogue: sections, categories and asset types, each with get, add,
 * update and delete, plus the assets themselves, their predecessors, usage reports and device
 * mappings. Lookups take an int id, and the table variants accept an optional parent id. The
 * interface mixes Task-returning and synchronous signatures, so only the Task ones need awaiting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.AssetManager
{
	public interface IAssetManagerController
	{
		Task<AssetManagerSectionForTable[]> GetSectionsForTable();
		/// <summary>
		/// The sectionId is nullable, so callers may pass null instead of a section id;
		/// GetAssetTypesForTable does the same with categoryId.
		/// </summary>
		Task<AssetManagerCategoryForTable[]> GetCategoriesForTable(int? sectionId);
		Task<AssetManagerCategory[]> GetCategories();
		Task<int> AddCategory(AssetManagerCategory category);
		Task UpdateCategory(AssetManagerCategory category);
		Task DeleteCategory(int id);

		Task<AssetManagerCategory> GetCategory(int id);

		Task<AssetManagerSection[]> GetSections();
		Task<int> AddSection(AssetManagerSection section);
		Task UpdateSection(AssetManagerSection section);
		Task DeleteSection(int id);

		Task<AssetManagerSection> GetSection(int id);

		Task<AssetManagerAssetType[]> GetAssetTypes();

		Task<AssetManagerAssetType> GetAssetType(int id);

		Task<AssetManagerAssetTypeProperty> GetAssetTypeProperty(int id);

		Task<int> AddAssetType(AssetManagerAssetType asset);
		Task UpdateAssetType(AssetManagerAssetType asset);
		Task DeleteAssetType(int id);

		/// <summary>
		/// isActive is nullable, and fillUserAccess defaults to false, so callers that omit it get
		/// the same result as passing false.
		/// </summary>
		Task<AssetManagerAsset[]> GetAssets(int userId, bool? isActive, bool fillUserAccess = false);
		Task<int> GetActiveAssetsCountByUserId(int userId);
		Task<TinyAssetManagerAsset[]> GetAllTinyAssetsByUserTagTypeId(int orgUserId);
		/// <summary>
		/// Adds tag filters and an AssetFilter to the GetAssets parameters; fillUserAccess again
		/// defaults to false.
		/// </summary>
		Task<AssetManagerAsset[]> GetAssetsWithTags(int userId, bool? isActive, TagTypeFilter[] filterByTags, AssetFilter assetTypesFilter, bool fillUserAccess = false);
		AssetManagerAsset[] GetUsersAssets(List<int> userIds);

		Task<AssetManagerAsset> GetAsset(int id);

		Task<int> AddAsset(AssetManagerAsset asset);
		Task UpdateAsset(AssetManagerAsset asset);
		Task DeleteAsset(int id);
		AssetManagerAssetPredecessor[] GetAssetPredecessors(int assetId);
		AssetManagerAssetPredecessor GetAssetPredecessor(int predecessorId);
		/// <summary>
		/// Takes a predecessor id, the same kind of id that GetAssetPredecessor reads and that
		/// GetAssetPredecessors lists per asset.
		/// </summary>
		Task ReplaceCurrentAssetWithPredecessor(int predecessorId);
		AssetManagerAsset[] GetAssetsBySectionId(int userId, int sectionId);
		AssetManagerAsset[] GetAssetsByCategoryId(int userId, int categoryId);
		AssetManagerAsset[] GetAssetsByTypeId(int userId, int typeId);

		Task UpdateDeletedUserAssets(int orgUserId, int[] collectedAssets);
		void SetInactiveAsset(int assetId, AssetDispositionStatus status);

		/// <summary>
		/// The result is nullable, so callers must handle a serial number with no matching asset.
		/// </summary>
		Task<AssetManagerAsset?> GetAssetByQrCodeSerialNumber(string qrCodeSerialNumber);

		AssetUsage[] GetAssetUsageByProperty(int propertyId);

		/// <summary>
		/// Takes a caption and the AssetUsage array that the GetAssetUsageBy methods return, so
		/// their output can be passed straight in; the file comes back as raw bytes.
		/// </summary>
		byte[] GetAssetUsageExcel(string caption, AssetUsage[] assets);
		Task<AssetManagerAssetTypeForTable[]> GetAssetTypesForTable(int? categoryId);
		AssetUsage[] GetAssetUsageByCategory(int categoryId);
		AssetUsage[] GetAssetUsageByType(int assetTypeId);
		AssetUsage[] GetAssetUsageBySection(int sectionId);

		string DecodeAssetQrCode(string image64);
		Task RenamePropertyMetaData(List<RenamePropertyMetaData> data);

		Task<List<AssetManagerTinySection>> GetTinyAssetsSections();

		/// <summary>
		/// The mapping works both ways: get it by device type, set a whole mapping, or look up a
		/// nullable device type from an asset type id.
		/// </summary>
		AssetManagerDeviceMapping GetAssetManagerDeviceMapping(Base.WindowsAgent.Base.DeviceType deviceType);
		void SetAssetManagerDeviceMapping(AssetManagerDeviceMapping mapping);
		Base.WindowsAgent.Base.DeviceType? GetAssetManagerDeviceMappingDeviceType(int assetTypeId);
	}
}
