using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The one-line form of the check every proxy call makes (esWindowsAgent's newer calls use it): a failed
    /// response is thrown as the server's error; a successful one hands back its data.
    /// </summary>
    internal static class ApiResponseExtensions
    {
        public static void EnsureSuccess(this ApiResponse response)
        {
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public static T EnsureSuccessWithData<T>(this ApiResponse<T> response)
        {
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }
    }
}
