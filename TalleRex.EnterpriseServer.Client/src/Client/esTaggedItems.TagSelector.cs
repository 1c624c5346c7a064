using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The tag list the portal's TagSelector loads, posted to "esTaggedItems/GetTagsDataByLinkedTypeAndTagType" with the
    /// argument names of the enterprise server's esTaggedItems web service (TalleRex.EnterpriseServer src/WebServices, the only declaration;
    /// its controller generation serves no such action yet).
    /// </summary>
    public partial class esTaggedItems : ServiceProxy
    {
        public TagItemModel[] GetTagsDataByLinkedTypeAndTagType(LinkedItemType linkedItemType, TagType tagType, bool isServerAdmin, int userId, bool loadForOrganization, int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TagItemModel[], object>(EnviromentHelper.GetUri("esTaggedItems/GetTagsDataByLinkedTypeAndTagType"), new { linkedItemType, tagType, isServerAdmin, userId, loadForOrganization, itemId }));
            return response.EnsureSuccessWithData();
        }
    }
}
