/*
 * Exposes BlackBerry user operations as blocking calls. Each method posts its arguments to an
 * endpoint taken from EnviromentHelper through the inherited SendPostRequestAsync and waits for
 * the response with AsyncHelpers.RunSync. On success it returns the response's Data; otherwise it
 * throws a plain Exception carrying the response's Error text. The class declares no fields, and
 * no method depends on another having been called first.
 */
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using System;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class BlackBerry : ServiceProxy
    {
        public ResultObject CreateBlackBerryUser(string primaryEmailAddress)
        {
            // The email address is sent on its own as a string body, not wrapped in an object. A
            // failed response surfaces as System.Exception, so callers cannot tell failures apart
            // by exception type.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, string>(EnviromentHelper.CreateBlackBerryUser, primaryEmailAddress));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public ResultObject DeleteBlackBerryUser(string primaryEmailAddress)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, string>(EnviromentHelper.DeleteBlackBerryUser, primaryEmailAddress));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public BlackBerryUserStatsResult GetBlackBerryUserStats(string primaryEmailAddress)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<BlackBerryUserStatsResult, string>(EnviromentHelper.GetBlackBerryUserStats, primaryEmailAddress));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public ResultObject SetActivationPasswordWithExpirationTime(string primaryEmailAddress, string password, int time)
        {
            // The anonymous object's property names come from the parameter names
            // (primaryEmailAddress, password, time), so renaming a parameter changes the field
            // sent in the body.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.SetActivationPasswordWithExpirationTime, new {primaryEmailAddress, password, time}));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public ResultObject SetEmailActivationPassword(string primaryEmailAddress)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, string>(EnviromentHelper.SetEmailActivationPassword, primaryEmailAddress));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }

        public ResultObject DeleteDataFromBlackBerryDevice(string primaryEmailAddress)
        {
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, string>(EnviromentHelper.DeleteDataFromBlackBerryDevice, primaryEmailAddress));
            if (!apiResponse.IsSuccess)
            {
                throw new Exception(apiResponse.Error);
            }
            return apiResponse.Data;
        }
    }
}
