/*
 * Declares certificate operations: paged listing with filter, sort, tag and deleted options, and
 * adding and updating with raw certificate bytes and a password. It also covers enabling,
 * disabling and deleting by id, reading history, value and password, setting the authorization
 * flag for a list of ids, and listing certificates due for renewal.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Certificates;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.CoreEnterpriseServer.Code.Documentation.Certificate
{
    public interface ICertificatesController
    {
        CertificatesPaged GetCertificatesPaged(int userId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted);

        int AddCertificate(string description, bool isPrivate, int userId, TagItemModel[] tagTypes,
            LinkedItemType linkedItemType, System.DateTime createdDate, System.DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password);

        void DisableCertificate(int id);
        void EnableCertificate(int id);
        void DeleteCertificate(int id);
        Base.Documentation.Certificates.Certificate GetCertificateById(int id);
        CertificateHistory[] GetCertificatesHistory(int id);

        void UpdateCertificate(int certificateId, string description,
            bool isPrivate, int userId, System.DateTime createdDate, System.DateTime updatedDate, int updatedBy,
            byte[] cert, string password);

        /// <summary>
        /// Unlike UpdateCertificate, takes the selected tags and no user id or dates.
        /// </summary>
        void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate,
            TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password);

        byte[] GetCertificateValueById(int id);
        /// <summary>
        /// Adds a version string to the id used by GetCertificateValueById.
        /// </summary>
        byte[] GetCertificateValueByIdVersion(int id, string version);
        /// <summary>
        /// Takes one flag for a list of ids.
        /// </summary>
        void SetRequiresAuthorization(List<int> ids, bool required);
        string GetPasswordValueById(int id);
        List<Base.Documentation.Certificates.Certificate> GetCertificatesToRenew(int daysBefore);
    }
}
