/*
 * Declares the passwords contract, shaped like the notes contract but with a value string on add
 * and update. It adds enable and disable alongside delete, a history array, and a showDeleted
 * switch on paged listing. Values are read apart from the Password record, either by id or by id
 * plus a version string. It also links organization users to renewed passwords per customer.
 */
using System;
using System.Collections.Generic;

using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Passwords;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords
{
    public interface IPasswordsController
    {
        PasswordsPaged GetPasswordsPaged(int userId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted);

        int AddPassword(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType,
            DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, string value);

        void DisablePassword(int id);
         void EnablePassword(int id);
         void DeletePassword(int id);
         Password GetPasswordById(int id);
         PasswordHistory[] GetPasswordsHistory(int id);

        void UpdatePassword(int passwordId, string description, bool isPrivate, int userId,
            DateTime createdDate,
            DateTime updatedDate, int updatedBy, string value);

        void UpdatePasswordWithTags(int passwordId, string description, bool isPrivate,
            TagItemModel[] selectedTags,
            int updatedBy, string value);

        string GetPasswordValueById(int id);
        string GetPasswordValueByIdVersion(int id, string version);

        void SetRequiresAuthorization(List<int> ids, bool required);

        int GetPasswordId(int itemId, int accountId, int customerId);

        Password GetUserRenewedPassword(OrganizationUser user, int customerId);
        /// <summary>
        /// customerIdBefore defaults to null and onlyUpdate to false, so a plain call passes just
        /// the user, the password text and the customer id.
        /// </summary>
        void AddOrUpdateRenewedUserPassword(OrganizationUser user, string passwordText, int customerId, int? customerIdBefore = null, bool onlyUpdate = false);
    }
}
