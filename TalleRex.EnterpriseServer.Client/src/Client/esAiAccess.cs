/*
 * Thin client proxy that asks the enterprise server's esAiAccess path for a list of endpoint
 * names. A blocking form and an awaited form send the same POST and throw on a failed response.
 */
namespace TalleRex.EnterpriseServer.Client
{
    public class esAiAccess : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        public string[] GetAccessibleEndpoints()
        {
            // The empty anonymous object sends a request with no members rather than no body. No
            // user or filter is supplied by the client.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string[], object>(this.EnviromentHelper.GetUri("esAiAccess/GetAccessibleEndpoints"), new
            {
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<string[]> GetAccessibleEndpointsAsync()
        {
            var response = await this.SendPostRequestAsync<string[], object>(this.EnviromentHelper.GetUri("esAiAccess/GetAccessibleEndpoints"), new
            {
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
