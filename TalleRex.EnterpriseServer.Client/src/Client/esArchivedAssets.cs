/*
 * Client proxy for archived asset operations on the enterprise server. Every method posts to a
 * path under esArchivedAssets, resolved through the inherited EnviromentHelper, and comes in a
 * blocking form run through AsyncHelpers.RunSync plus an awaitable form. Unlike the agent model
 * proxy, each call sends its single int argument directly as the request payload instead of
 * wrapping it in a named anonymous object. A response whose IsSuccess is false is turned into the
 * exception from GetException. Only the two Get operations return Data.
 */
namespace TalleRex.EnterpriseServer.Client
{
    using System;

    public class esArchivedAssets : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        public void MoveAssetToArchive(int assetId)
        {
            // The bare assetId is the whole payload. The endpoint therefore sees a plain number,
            // not a member named assetId, so changing this to an object changes the request
            // format.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esArchivedAssets/MoveAssetToArchive"), assetId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of MoveAssetToArchive. Path and payload must stay identical to the
        /// blocking form.
        /// </summary>
        public async System.Threading.Tasks.Task MoveAssetToArchiveAsync(int assetId)
        {
            var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esArchivedAssets/MoveAssetToArchive"), assetId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Posts the bare assetId to the DeleteArchivedAsset path. It returns nothing and signals
        /// failure only by throwing.
        /// </summary>
        public void DeleteArchivedAsset(int assetId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esArchivedAssets/DeleteArchivedAsset"), assetId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async System.Threading.Tasks.Task DeleteArchivedAssetAsync(int assetId)
        {
            var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esArchivedAssets/DeleteArchivedAsset"), assetId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Returns the ArchivedAssetInfo taken from the response Data for one assetId. The shown
        /// code adds no null check on Data.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetInfo GetArchivedAsset(int assetId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetInfo, object>(this.EnviromentHelper.GetUri("esArchivedAssets/GetArchivedAsset"), assetId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetInfo> GetArchivedAssetAsync(int assetId)
        {
            var response = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetInfo, object>(this.EnviromentHelper.GetUri("esArchivedAssets/GetArchivedAsset"), assetId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The argument here is a userId, not an asset id. It is also sent as a bare number, and
        /// the result is an array of ArchivedAssetShortInfo.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetShortInfo[] GetArchivedAssets(int userId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetShortInfo[], object>(this.EnviromentHelper.GetUri("esArchivedAssets/GetArchivedAssets"), userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetShortInfo[]> GetArchivedAssetsAsync(int userId)
        {
            var response = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetShortInfo[], object>(this.EnviromentHelper.GetUri("esArchivedAssets/GetArchivedAssets"), userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
