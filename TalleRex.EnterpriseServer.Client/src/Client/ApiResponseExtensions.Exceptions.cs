using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Turns a failed call into its exception (ApiResponse.GetException), as the esBotService proxy
    /// methods expect: the data of a successful call, or a throw.
    /// </summary>
    internal static class BotApiResponseExtensions
    {
        public static T GetDataOrException<T>(this ApiResponse<T> response)
        {
            response.ThrowExceptionIfFails();
            return response.Data;
        }

        public static void ThrowExceptionIfFails(this ApiResponse response)
        {
            if (!response.IsSuccess)
                throw response.GetException();
        }
    }
}
