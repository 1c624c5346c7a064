using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The call the portal's user actions make to delete a user's personal folder: TalleRex.EnterpriseServer serves it as
    /// esCynedexCloudFolders/DeleteEnterpriseFolder (same arguments), so it is posted there.
    /// </summary>
    public partial class esEnterpriseStorage : ServiceProxy
    {
        public ResultObject DeleteEnterpriseFolder(int itemId, string folderName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteEnterpriseFolder"), new { itemId, folderName }));
            return response.EnsureSuccessWithData();
        }
    }
}
