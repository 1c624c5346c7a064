/*
 * Turns a tagged item into a confirmation label/value pair. Null or unset items give an unset
 * label with an empty value. PeerAccess and Business tags appear under the User label, and all
 * other types keep their own type and name.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.Documentation.TaggedItems
{
	internal static class ConfirmModelTagMapper
	{
		public static ConfirmModelTag Map(TaggedItem item)
		{
			if (item == null || item.TagType == TagType.NotSet)
			{
				return new ConfirmModelTag
				{
					Label = TagType.NotSet,
					Value = string.Empty,
				};
			}

			if (item.TagType == TagType.PeerAccess || item.TagType == TagType.Business)
			{
				return new ConfirmModelTag
				{
					Label = TagType.User,
					Value = item.TagTypeName,
				};
			}

			return new ConfirmModelTag
			{
				Label = item.TagType,
				Value = item.TagTypeName,
			};
		}
	}
}
