/*
 * Exposes archived-asset operations as authorized POST endpoints that forward to an injected
 * IArchivedAssetsController, whose interface this class also implements. Every action carries
 * [Access] on PropertyAssets. Delete and single-asset reads add an ownership check that looks up
 * the archived record's owner and asks the SecurityContext whether the caller may act for that
 * user.
 */
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Providers.Base;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.AssetManager;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Controllers
{
	[Authorize]
	[Route("[controller]/[action]")]
	public class esArchivedAssetsController : ControllerBase, IArchivedAssetsController
	{
		private IArchivedAssetsController _controller;
		private IDbContextFactory _dbContextFactory;
		private SecurityContext _securityContext;

		public esArchivedAssetsController(IArchivedAssetsController controller, IDbContextFactory dbContextFactory, SecurityContext securityContext)
		{
			_controller = controller;
			_dbContextFactory = dbContextFactory;
			_securityContext = securityContext;
		}

		/// <summary>
		/// Administrators pass at once; otherwise access needs an existing, nonzero owner id
		/// accepted by HasAccessToUserId. An id with no archived row yields null, so the result is
		/// false.
		/// </summary>
		private async Task<bool> HasAccessToArchivedAsset(int assetId)
		{
			if (_securityContext.IsAdministrator)
				return true;

			await using var dbContext = _dbContextFactory.Create();

			// Casting to int? lets a missing row come back as null instead of 0.
			var assetUserId = await dbContext.AssetManagerArchivedAssets
				.Where(x => x.Id == assetId)
				.Select(x => (int?)x.UserId)
				.FirstOrDefaultAsync();

			return assetUserId.HasValue && assetUserId.Value != 0 && _securityContext.HasAccessToUserId(assetUserId.Value);
		}

		/// <summary>
		/// HasAccessToArchivedAsset is not used here; [Access] names a further check type and
		/// assetId carries [DocIdHelper].
		/// </summary>
		[Access(PeerPerm.PropertyAssets, RoleAccessType.CREATE, typeof(CheckDeleteAccessToAssetByUserAndIsPrivate))]
		[HttpPost]
		public async Task MoveAssetToArchive([DocIdHelper] int assetId)
		{
			await _controller.MoveAssetToArchive(assetId);
		}

		[Access(PeerPerm.PropertyAssets, RoleAccessType.DELETE)]
		[HttpPost]
		public async Task DeleteArchivedAsset(int assetId)
		{
			var hasAccess = await HasAccessToArchivedAsset(assetId);

			// Denial throws before the delete call, so nothing is removed.
			if (!hasAccess)
				throw new UnauthorizedAccessException("Access to the archived asset is denied.");

			await _controller.DeleteArchivedAsset(assetId);
		}

		[Access(PeerPerm.PropertyAssets, RoleAccessType.READ)]
		[AiExposed]
		[HttpPost]
		public async Task<ArchivedAssetInfo?> GetArchivedAsset(int assetId)
		{
			var hasAccess = await HasAccessToArchivedAsset(assetId);
			// Returns null instead of throwing on denial, so a denied asset and a missing one look
			// alike.
			return hasAccess ? await _controller.GetArchivedAsset(assetId) : null;
		}

		[Access(PeerPerm.PropertyAssets, RoleAccessType.READ)]
		[AiExposed]
		[HttpPost]
		public Task<List<ArchivedAssetShortInfo>> GetArchivedAssets([UserId] int userId)
		{
			return _controller.GetArchivedAssets(userId);
		}
	}
}
