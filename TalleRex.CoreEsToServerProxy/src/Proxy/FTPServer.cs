/*
 * Exposes FTP site and account operations as blocking calls to a remote service. Each method
 * builds a route with EnviromentHelper and sends it with one of the GET, POST, PATCH or DELETE
 * helpers from ServiceProxy. It then waits for the outcome through AsyncHelpers.RunSync. A result
 * whose IsSuccess is false becomes a plain Exception carrying only its Error text. The class
 * declares no fields of its own, so its calls need no set order.
 */
using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Core.Common.Extensions;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class FTPServer : ServiceProxy
    {
        #region FTPServer

        /// <summary>
        /// Sends siteId and state both in the route and in the PATCH body, as an anonymous object
        /// with properties named siteId and state.
        /// </summary>
        public void ChangeSiteState(string siteId, ServerState state)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPatchRequestAsync(EnviromentHelper.ChangeSiteState(siteId, state),
                new
                {
                    siteId,
                    state
                }));

            // Every method repeats this check; on failure the Error text is the only detail passed
            // on, and no partial data is returned.
            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        public ServerState GetSiteState(string siteId)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetSiteState(siteId)));

            if (!result.IsSuccess)
                throw new Exception(result.Error);

            // The state arrives as a string, is converted with ToInt and is cast to ServerState; a
            // C# cast accepts a number with no matching enum member unchanged.
            return (ServerState)(result.Data.ToInt());
        }

        public bool SiteExists(string siteId)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.SiteExists(siteId)));

            if (!result.IsSuccess)
                throw new Exception(result.Error);

            // The existence flag comes back as a string and is read with ToBool; AccountExists
            // reads its answer the same way.
            return result.Data.ToBool();
        }

        public FtpSite[] GetSites() 
        {
            // GetSites and GetAccounts use fixed routes with no argument, while the single-item
            // calls build their route from the site id or account name.
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<FtpSite[]>(EnviromentHelper.GetSites));

            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data;
        }

        public FtpSite GetSite(string siteId)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<FtpSite>(EnviromentHelper.GetSite(siteId)));
            
            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data;
        }

        public string CreateSite(FtpSite site)
        {
            // The first generic argument types the reply, here the string the service returns on
            // creation, and the second types the FtpSite body.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, FtpSite>(EnviromentHelper.CreateSite, site));

            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data;
        }

        public void UpdateSite(FtpSite site)
        {
            // The non-generic post reads no data back, so success is the only outcome checked.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateSite, site));
            
            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        public void DeleteSite(string siteId)
        {
            // Only the id in the route identifies what to delete; no body is sent.
            var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteSite(siteId)));
            
            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        public bool AccountExists(string accountName)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.AccountExists(accountName)));
            
            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data.ToBool();
        }

        public FtpAccount[] GetAccounts()
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<FtpAccount[]>(EnviromentHelper.GetAccounts));
            
            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data;
        }

        public FtpAccount GetAccount(string accountName)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<FtpAccount>(EnviromentHelper.GetAccount(accountName)));
            
            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data;
        }

        public void CreateAccount(FtpAccount account)
        {
            // Unlike CreateSite, account creation hands nothing back to the caller.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateAccount, account));

            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        public void UpdateAccount(FtpAccount account)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateAccount, account));
            
            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        public void DeleteAccount(string accountName)
        {
            var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteAccount(accountName)));
            
            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        #endregion
    }
}
