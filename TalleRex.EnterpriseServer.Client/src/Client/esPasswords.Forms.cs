using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The forms in which the portal's password screens call: without notifyOnAccess (no notice on access), and the
    /// value read of their "show password" links (a View request).
    /// </summary>
    public partial class esPasswords : ServiceProxy
    {
        public int AddPassword(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType,
            DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, string value)
        {
            return AddPassword(description, isPrivate, userId, tagTypes, linkedItemType, createdDate, updatedDate, createdBy, updatedBy, value, false);
        }

        public void UpdatePasswordWithTags(int passwordId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, string value)
        {
            UpdatePasswordWithTags(passwordId, description, isPrivate, selectedTags, updatedBy, value, false);
        }

        public string GetPasswordValueById(int id)
        {
            return GetPasswordValueById(id, PasswordRequestType.View);
        }
    }
}
