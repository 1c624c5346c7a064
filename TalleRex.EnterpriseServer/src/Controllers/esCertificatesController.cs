/*
 * Exposes certificate operations as authenticated HTTP POST actions, each of which hands its
 * arguments straight to one of three injected services: the main certificates service, the log
 * service or the export service. The fields are set once in the constructor and only read
 * afterwards, so actions share no other state and need no call order. Access attributes state the
 * permission and access type each action needs. Every action that takes a single certificate id
 * also names CertificateAccessCheck. Service results flow back unchanged as the HTTP response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Documentation.Certificate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Authorize rejects unauthenticated requests before any action runs; the route template uses
    /// the class name without its Controller suffix plus the method name, so GetCertificateById is
    /// reached at esCertificates/GetCertificateById.
    /// </summary>
    [Authorize]
    [Route(template: "[controller]/[action]")]
    public class esCertificatesController : ControllerBase
    {
        /// <summary>
        /// Serves most actions: listing, creating, updating, enabling, disabling, deleting,
        /// history, stored values, passwords and access flags.
        /// </summary>
        private readonly ICertificatesController _certificatesController;
        /// <summary>
        /// Used only by GetCertificatesLogPaged.
        /// </summary>
        private readonly ICertificatesLogController _certificatesLogController;
        /// <summary>
        /// Used only by ExportCertificates.
        /// </summary>
        private readonly ICertificateExportController _certificateExportController;

        /// <summary>
        /// Each service is stored exactly as injected, with no checks, and the actions use it as
        /// is.
        /// </summary>
        public esCertificatesController(ICertificatesController certificatesController, ICertificatesLogController certificatesLogController, ICertificateExportController certificateExportController)
        {
            _certificatesController = certificatesController;
            _certificatesLogController = certificatesLogController;
            _certificateExportController = certificateExportController;
        }

        /// <summary>
        /// Paging values pass through untouched, for example startRow 0 and maximumRows 25; no
        /// range is checked here, and fillUserAccess is false when the client omits it.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Read)]
        [AiExposed]
        public CertificatesPaged GetCertificatesPaged([UserId] int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false)
            => this._certificatesController.GetCertificatesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tags, showDeleted, fillUserAccess);

        /// <summary>
        /// The only asynchronous action; it awaits the service task and returns its count.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Read)]
        [AiExposed]
        public async Task<int> GetActiveCertificatesCountByUserId([UserId] int userId)
        {
            return await this._certificatesController.GetActiveCertificatesCountByUserId(userId);
        }

        /// <summary>
        /// Unlike the id-based actions, Create access names no per-item check type; certificate
        /// bytes and password are forwarded unchanged and the service's int result is returned.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Create)]
        public int AddCertificate(string description, bool isPrivate, [UserId] int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password)
            => this._certificatesController.AddCertificate(description, isPrivate, userId, tagTypes, linkedItemType, createdDate, updatedDate, createdBy, updatedBy, cert, password);

        /// <summary>
        /// Needs Remove access as well as CertificateAccessCheck before the delete is forwarded.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Remove, typeof(CertificateAccessCheck))]
        public void DeleteCertificate([DocIdHelper] int id)
            => this._certificatesController.DeleteCertificate(id);

        /// <summary>
        /// Uses Update access, the same as EnableCertificate, its counterpart.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Update, typeof(CertificateAccessCheck))]
        public void DisableCertificate([DocIdHelper] int id)
            => this._certificatesController.DisableCertificate(id);

        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Update, typeof(CertificateAccessCheck))]
        public void EnableCertificate([DocIdHelper] int id)
            => this._certificatesController.EnableCertificate(id);

        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Read, typeof(CertificateAccessCheck))]
        [AiExposed]
        public Certificate GetCertificateById([DocIdHelper] int id)
            => this._certificatesController.GetCertificateById(id);

        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Read, typeof(CertificateAccessCheck))]
        [AiExposed]
        public CertificateHistory[] GetCertificatesHistory([DocIdHelper] int id)
            => this._certificatesController.GetCertificatesHistory(id);

        /// <summary>
        /// Forwards userId and both dates, none of which UpdateCertificateWithTags passes.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Update, typeof(CertificateAccessCheck))]
        public void UpdateCertificate([DocIdHelper] int certificateId, string description, bool isPrivate, [UserId] int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, byte[] cert, string password)
            => this._certificatesController.UpdateCertificate(certificateId, description, isPrivate, userId, createdDate, updatedDate, updatedBy, cert, password);

        /// <summary>
        /// Takes selected tags in place of userId and the dates.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Update, typeof(CertificateAccessCheck))]
        public void UpdateCertificateWithTags([DocIdHelper] int certificateId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password)
            => this._certificatesController.UpdateCertificateWithTags(certificateId, description, isPrivate, selectedTags, updatedBy, cert, password);

        /// <summary>
        /// Gated by the CertificateLog permission rather than Certificates, and served by the log
        /// service.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.CertificateLog, RoleAccessType.Read, typeof(CertificateAccessCheck))]
        [AiExposed]
        public CertificatesLogPaged GetCertificatesLogPaged([DocIdHelper] int certificateId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
            => this._certificatesLogController.GetCertificatesLogPaged(certificateId, filterColumn, filterValue, sortColumn, startRow, maximumRows);

        /// <summary>
        /// Always passes true as the service's second argument, so HTTP callers cannot choose that
        /// flag.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Read, typeof(CertificateAccessCheck))]
        public byte[] GetCertificateValueById([DocIdHelper] int id)
            => this._certificatesController.GetCertificateValueById(id, true);

        /// <summary>
        /// AlsoRequires adds CertificatePasswordRetrieval, so Certificates Read alone is not enough
        /// to reach the password.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Read, typeof(CertificateAccessCheck), AlsoRequires = new PeerPerm[] { PeerPerm.CertificatePasswordRetrieval })]
        public string GetPasswordValueById([DocIdHelper] int id, PasswordRequestType passwordRequestType)
            => this._certificatesController.GetPasswordValueById(id, passwordRequestType);

        /// <summary>
        /// The version string is forwarded as given, with no parsing here.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Read, typeof(CertificateAccessCheck))]
        public byte[] GetCertificateValueByIdVersion([DocIdHelper] int id, string version)
            => this._certificatesController.GetCertificateValueByIdVersion(id, version);

        /// <summary>
        /// Acts on a list of ids and names no per-item check type; the list and flag go to the
        /// service together.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Update)]
        public void SetRequiresAuthorization(List<int> ids, bool required)
            => this._certificatesController.SetRequiresAuthorization(ids, required);

        /// <summary>
        /// Checked by CertificateExportAccessCheck rather than the single-id check, since it takes
        /// an id array; the export service builds the returned bytes.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Update, typeof(CertificateExportAccessCheck))]
        public byte[] ExportCertificates(int[] ids, [CertificateExportTypesHelper] CertificatesExportTypes[] types)
            => this._certificateExportController.ExportCertificates(ids, types);

        /// <summary>
        /// Needs Update access and returns the service's single boolean for the whole id array.
        /// </summary>
        [HttpPostAttribute]
        [Access(PeerPerm.Certificates, RoleAccessType.Update)]
        [AiExposed]
        public bool CheckCertificatesAccess(int[] ids)
            => this._certificatesController.CheckCertificatesAccess(ids);
    }
}
