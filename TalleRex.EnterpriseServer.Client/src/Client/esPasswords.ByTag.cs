using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The form in which the portal's DocumentationHelper pages passwords: by one tag (its type and id), sent as the
    /// tag list of esPasswords/GetPasswordsPaged.
    /// </summary>
    public partial class esPasswords : ServiceProxy
    {
        public PasswordsPaged GetPasswordsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted)
        {
            return GetPasswordsPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows,
                new[] { new TaggedItem { TagType = (TagType)tagType, TagTypeId = tagTypeId } }, showDeleted);
        }
    }
}
