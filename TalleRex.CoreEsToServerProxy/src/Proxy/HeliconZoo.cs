/*
 * Wraps remote calls for engine settings: listing and setting engines, the global engines switch,
 * the engines enabled for one site, and the web console flag. Each method sends one request
 * through a ServiceProxy helper and waits on it with AsyncHelpers.RunSync. It throws an Exception
 * with the Error text when IsSuccess is false.
 */
using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Core.Common.Extensions;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Providers.HeliconZoo;
using System.Net.Http;
using TalleRex.Base.BaseProxy.Base.Models;
using Newtonsoft.Json;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class HeliconZoo : ServiceProxy
    {
        #region HeliconZoo

        public HeliconZooEngine[] GetEngines()
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<HeliconZooEngine[]>(EnviromentHelper.GetEngines));

            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data;
        }

        public void SetEngines(HeliconZooEngine[] userEngines)
        {
            // The whole array is sent as the body of a single post; only success is checked.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetEngines, userEngines));

            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        public bool IsEnginesEnabled()
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsEnginesEnabled));

            if (!result.IsSuccess)
                throw new Exception(result.Error);

            // Flags come back as strings and are read with ToBool, as IsWebCosoleEnabled does too.
            return result.Data.ToBool();
        }

        public void SwithEnginesEnabled(bool enabled)
        {
            // The switch goes out as a GET with the flag carried only in the route and no body.
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.SwithEnginesEnabled(enabled)));

            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        public string[] GetEnabledEnginesForSite(string siteId)
        {
            // The site id is part of the route, and the reply is the array of engine names.
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetEnabledEnginesForSite(siteId)));

            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data;
        }

        public void SetEnabledEnginesForSite(string siteId, string[] engineNames)
        {
            // The anonymous property names set the body field names, as the agent binds them.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetEnabledEnginesForSite,
                new
                {
                    siteId = siteId,
                    engineNames = engineNames
                }));

            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        public bool IsWebCosoleEnabled()
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsWebCosoleEnabled));

            if (!result.IsSuccess)
                throw new Exception(result.Error);

            return result.Data.ToBool();
        }

        public void SetWebCosoleEnabled(bool enabled)
        {
            // Here the flag travels both in the route and as the PATCH body, whereas
            // SwithEnginesEnabled sends it only in the route.
            var result = AsyncHelpers.RunSync(() => SendPatchRequestAsync(EnviromentHelper.SetWebCosoleEnabled(enabled), enabled));

            if (!result.IsSuccess)
                throw new Exception(result.Error);
        }

        #endregion
    }
}
