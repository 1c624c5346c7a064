using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.System;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.Documentation.Certificate
{
    /// <summary>
    /// Controller responsible for communication with the certificates services.
    /// </summary>
    public interface ICertificatesController
    {
        /// <summary>
        /// Gets certificates with paging
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="filterColumn">Filter column</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">Start row</param>
        /// <param name="maximumRows">Maximum rows</param>
        /// <param name="tags">Tags array</param>
        /// <param name="showDeleted">Show deleted</param>
        /// <param name="fillUserAccess">Fill user access</param>
        /// <returns></returns>
        CertificatesPaged GetCertificatesPaged(int userId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false);

        /// <summary>
        /// Gets active certificates count by user id
        /// </summary>
        /// <param name="userId">User id</param>
        /// <returns>Active certificates count</returns>
        Task<int> GetActiveCertificatesCountByUserId(int userId);

        /// <summary>
        /// Adds the new certificate item
        /// </summary>
        /// <param name="description">Certificate's description</param>
        /// <param name="isPrivate">Is certificate public or private mode</param>
        /// <param name="userId">User id</param>
        /// <param name="tagTypes">Array of the tags to add</param>
        /// <param name="linkedItemType">Type of the linked item. Can be a WebAsset, Certificate or Password.</param>
        /// <param name="createdDate">Created date</param>
        /// <param name="updatedDate">Updated date</param>
        /// <param name="createdBy">user id which created the item</param>
        /// <param name="updatedBy">user id which updated the item</param>
        /// <param name="cert">Uploaded certificate file in binary form</param>
        /// <param name="password">Uploaded certificate password</param>
        int AddCertificate(string description, bool isPrivate, int userId,
            TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password);

        /// <summary>
        /// Disables selected certificate
        /// </summary>
        /// <param name="id">Certificate id</param>
        void DisableCertificate(int id);

        /// <summary>
        /// Enables selected certificate
        /// </summary>
        /// <param name="id">Certificate id</param>
        void EnableCertificate(int id);

        /// <summary>
        /// Deletes selected certificate
        /// </summary>
        /// <param name="id">Certificate id</param>
        void DeleteCertificate(int id);

        /// <summary>
        /// Gets certificate by id
        /// </summary>
        /// <param name="id">Certificate id</param>
        /// <returns>Certificate</returns>
        TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate GetCertificateById(int id);

        /// <summary>
        /// Gets certificate by id and user id
        /// </summary>
        /// <param name="id">Certificate id</param>
        /// <param name="actorId">User id</param>
        /// <returns>Certificate</returns>
        TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate GetCertificateByIdAndActorId(int id, int actorId);

        /// <summary>
        /// Gets an array of the certificate history rows
        /// </summary>
        /// <param name="id">Certificate id</param>
        /// <returns>An array of the certificate history rows</returns>
        CertificateHistory[] GetCertificatesHistory(int id);

        /// <summary>
        /// Updates certificate
        /// </summary>
        /// <param name="certificateId">Certificate id</param>
        /// <param name="description">Description</param>
        /// <param name="isPrivate">is certificate private</param>
        /// <param name="userId">User id</param>
        /// <param name="createdDate">Created date</param>
        /// <param name="updatedDate">Updated date</param>
        /// <param name="updatedBy">Updated by user id</param>
        /// <param name="cert">Uploaded certificate file in binary form</param>
        /// <param name="password">Uploaded certificate password</param>
        void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId,
                DateTime createdDate, DateTime updatedDate, int updatedBy, byte[] cert, string password);

        /// <summary>
        /// Updates certificate
        /// </summary>
        /// <param name="certificateId">Certificate id</param>
        /// <param name="description">Description</param>
        /// <param name="isPrivate">is certificate private</param>
        /// <param name="selectedTags">Selected tags</param>
        /// <param name="updatedBy">Updated by user id</param>
        /// <param name="cert">Uploaded certificate file in binary form</param>
        /// <param name="password">Uploaded certificate password</param>
        void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password);

        /// <summary>
        /// Gets the certificate value by id. If not provided user request, value will be get for system usage
        /// </summary>
        /// <param name="id">certificate record id</param>
        /// <param name="addPassword">specifies if the password should be appended to the certificate file content</param>
        /// <returns>certificate binary value</returns>
        public byte[] GetCertificateValueById(int id, bool addPassword = true);

        /// <summary>
        /// Gets the certificate value by id and version.
        /// </summary>
        /// <param name="id">Certificate record id.</param>
        /// <param name="version">Certificate record version.</param>
        /// <returns>Certificate binary value.</returns>
        public byte[] GetCertificateValueByIdVersion(int id, string version);

        /// <summary>
        /// Sets or unsets requiresAuthorization to true in the items specified by ids
        /// </summary>
        /// <param name="ids">Certificate ids</param>
        /// <param name="required">RequiresAuthorization value</param>
        public void SetRequiresAuthorization(List<int> ids, bool required);

        /// <summary>
        /// Get password decrypted value
        /// </summary>
        /// <param name="id">Password id</param>
        /// <param name="passwordRequestType">Password request type</param>
        /// <returns>Session password decrypted value</returns>
        public string GetPasswordValueById(int id, TalleRex.EnterpriseServer.Base.Documentation.Passwords.PasswordRequestType passwordRequestType);

        /// <summary>
        /// Gets certificates to renew by remaining days
        /// </summary>
        /// <param name="daysBefore">Remaining days</param>
        List<TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate> GetCertificatesToRenew(int daysBefore);

        /// <summary>
        /// Deletes all user certificates
        /// </summary>
        /// <param name="userId">User id</param>
        public void DeleteAllUserCertificates(int userId);

        /// <summary>
        /// Check if the certificates can be accessed
        /// </summary>
        /// <param name="ids">Certificates ids</param>
        /// <returns>Certificates can be accessed</returns>
        public bool CheckCertificatesAccess(int[] ids);
    }
}
