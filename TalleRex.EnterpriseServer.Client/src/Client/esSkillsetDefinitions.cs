/*
 * Exposes the enterprise server's skillset, user-skill, certification, update-request and
 * self-assessment operations as client methods, each making one POST to a path under
 * esSkillsetDefinitions. Every operation has a blocking form and an Async form with the same path
 * and payload; the blocking form wraps the same SendPostRequestAsync call in AsyncHelpers.RunSync.
 * Each method builds its URL with EnviromentHelper.GetUri and posts either an anonymous object of
 * its arguments or a bare value. A response whose IsSuccess is false becomes the exception from
 * GetException; otherwise the response's Data goes back to the caller. The class declares no
 * fields, so it holds no state of its own between calls.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Every method hands SendPostRequestAsync, inherited from ServiceProxy, the value true as its
    /// third argument. A new operation added here keeps both forms consistent by following the same
    /// pattern: a path string, one payload, and the IsSuccess check.
    /// </summary>
    public class esSkillsetDefinitions : ServiceProxy
    {
        /// <summary>
        /// Sends the full SkillsetDefinitionExt but reads the reply as a SkillsetDefinitionLite.
        /// The caller therefore gets the lighter type back, and this method writes nothing into the
        /// skillsetDefinition argument.
        /// </summary>
        public Base.SkillsetDefinitions.SkillsetDefinitionLite AddSkillsetDefinition( int userId, Base.SkillsetDefinitions.SkillsetDefinitionExt skillsetDefinition)
        {
            // This path segment must match the one in AddSkillsetDefinitionAsync. The two forms
            // differ only in how they wait for the reply, so changing one string without the other
            // splits their behaviour.
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/AddSkillsetDefinition");
            // RunSync waits on the task from SendPostRequestAsync and returns its response. The
            // anonymous object takes its property names from the parameter names, so renaming
            // userId or skillsetDefinition renames the properties in the payload.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetDefinitionLite, object>(url, new { userId, skillsetDefinition }, true));

            // IsSuccess is checked before Data is read, so a failed call cannot return a default
            // or partial value. The exception built by GetException is thrown instead.
            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaits the same POST as AddSkillsetDefinition without blocking the calling thread. A
        /// failure shows up as the GetException exception when the returned task is awaited.
        /// </summary>
        public async Task<Base.SkillsetDefinitions.SkillsetDefinitionLite> AddSkillsetDefinitionAsync( int userId, Base.SkillsetDefinitions.SkillsetDefinitionExt skillsetDefinition)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/AddSkillsetDefinition");
            // Same generic arguments as the blocking form: the Lite type for the reply and object
            // for the payload.
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetDefinitionLite, object>(url, new { userId, skillsetDefinition }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync overload, so no Data is read. The caller sees
        /// only success or the thrown exception.
        /// </summary>
        public void DeleteSkillsetDefinition( int userId, int skillsetDefinitionId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/DeleteSkillsetDefinition");
            // Only the two identifiers are sent; the deleted definition is not returned.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, skillsetDefinitionId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Async twin of DeleteSkillsetDefinition; the returned Task completes without a value once
        /// IsSuccess has been confirmed.
        /// </summary>
        public async Task DeleteSkillsetDefinitionAsync( int userId, int skillsetDefinitionId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/DeleteSkillsetDefinition");
            var response = await SendPostRequestAsync(url, new { userId, skillsetDefinitionId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Looks up one definition by skillsetDefinitionId and returns the extended type, the same
        /// type that AddSkillsetDefinition and UpdateSkillsetDefinition take as input.
        /// </summary>
        public Base.SkillsetDefinitions.SkillsetDefinitionExt GetSkillsetDefinition( int userId, int skillsetDefinitionId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetDefinition");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetDefinitionExt, object>(url, new { userId, skillsetDefinitionId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of GetSkillsetDefinition with the identical two-field payload.
        /// </summary>
        public async Task<Base.SkillsetDefinitions.SkillsetDefinitionExt> GetSkillsetDefinitionAsync( int userId, int skillsetDefinitionId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetDefinition");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetDefinitionExt, object>(url, new { userId, skillsetDefinitionId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Returns an array of the Lite type, which is also what AddSkillsetDefinition returns, so
        /// the list and the add result have the same shape.
        /// </summary>
        public Base.SkillsetDefinitions.SkillsetDefinitionLite[] GetSkillsetDefinitions( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetDefinitions");
            // The payload here is the userId integer itself, not an object with a userId property
            // as in the multi-argument calls. GetUserSkills, GetCertifications,
            // ExportSkillsMatrix, GetPeerSelfAssessmentStatuses and GetSelfAssessment, with their
            // Async forms, post the same kind of bare value.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetDefinitionLite[], object>(url, userId, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			// Whatever array the service places in Data is passed through unchanged; this method
			// does not replace a null Data with an empty array.
			return response.Data;
        }

        /// <summary>
        /// Keeps the bare-userId body of GetSkillsetDefinitions, so both forms must change together
        /// if the body ever becomes an object.
        /// </summary>
        public async Task<Base.SkillsetDefinitions.SkillsetDefinitionLite[]> GetSkillsetDefinitionsAsync( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetDefinitions");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetDefinitionLite[], object>(url, userId, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Sends the whole SkillsetDefinitionExt, not just the changed fields, and returns nothing.
        /// Reading back the stored definition takes a separate GetSkillsetDefinition call.
        /// </summary>
        public void UpdateSkillsetDefinition( int userId, Base.SkillsetDefinitions.SkillsetDefinitionExt skillsetDefinition)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/UpdateSkillsetDefinition");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, skillsetDefinition }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Awaited form of UpdateSkillsetDefinition; no Data is read.
        /// </summary>
        public async Task UpdateSkillsetDefinitionAsync( int userId, Base.SkillsetDefinitions.SkillsetDefinitionExt skillsetDefinition)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/UpdateSkillsetDefinition");
            var response = await SendPostRequestAsync(url, new { userId, skillsetDefinition }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Takes only userId and returns an array of UserSkills. GetUserSkillsByMemberIdentifier
        /// adds a userIdentifier string and returns a single UserSkills instead.
        /// </summary>
        public Base.SkillsetDefinitions.UserSkills[] GetUserSkills( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetUserSkills");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.UserSkills[], object>(url, userId, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of GetUserSkills; the array from Data is returned as received.
        /// </summary>
        public async Task<Base.SkillsetDefinitions.UserSkills[]> GetUserSkillsAsync( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetUserSkills");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.UserSkills[], object>(url, userId, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// The member is named by the userIdentifier string, which is separate from the integer
        /// userId that every call here sends; both go into one anonymous object.
        /// </summary>
        public Base.SkillsetDefinitions.UserSkills GetUserSkillsByMemberIdentifier( int userId, string userIdentifier)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetUserSkillsByMemberIdentifier");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.UserSkills, object>(url, new { userId, userIdentifier }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of GetUserSkillsByMemberIdentifier with the same two-property payload.
        /// </summary>
        public async Task<Base.SkillsetDefinitions.UserSkills> GetUserSkillsByMemberIdentifierAsync( int userId, string userIdentifier)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetUserSkillsByMemberIdentifier");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.UserSkills, object>(url, new { userId, userIdentifier }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Posts the whole skills array together with userIdentifier in one request. An empty or
        /// null array is sent as given, and this method does not inspect it first.
        /// </summary>
        public void UpdateUserSkills( int userId, string userIdentifier, Base.SkillsetDefinitions.UserSkillAssignment[] skills)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/UpdateUserSkills");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, userIdentifier, skills }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Awaited form of UpdateUserSkills; the full skills array goes in one body.
        /// </summary>
        public async Task UpdateUserSkillsAsync( int userId, string userIdentifier, Base.SkillsetDefinitions.UserSkillAssignment[] skills)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/UpdateUserSkills");
            var response = await SendPostRequestAsync(url, new { userId, userIdentifier, skills }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Takes neither a skill list nor a skillsetDefinitionId, only the member identifier,
        /// whereas SetUserSkillLevel names a single skillsetDefinitionId.
        /// </summary>
        public void DeleteUserSkills( int userId, string userIdentifier)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/DeleteUserSkills");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, userIdentifier }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        public async Task DeleteUserSkillsAsync( int userId, string userIdentifier)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/DeleteUserSkills");
            var response = await SendPostRequestAsync(url, new { userId, userIdentifier }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Sends the SkillLevel value together with the member identifier and definition id in one
        /// object whose four property names come from the parameters.
        /// </summary>
        public void SetUserSkillLevel( int userId, string userIdentifier, int skillsetDefinitionId, Base.SkillsetDefinitions.SkillLevel level)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/SetUserSkillLevel");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, userIdentifier, skillsetDefinitionId, level }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Awaited form of SetUserSkillLevel; the payload is identical.
        /// </summary>
        public async Task SetUserSkillLevelAsync( int userId, string userIdentifier, int skillsetDefinitionId, Base.SkillsetDefinitions.SkillLevel level)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/SetUserSkillLevel");
            var response = await SendPostRequestAsync(url, new { userId, userIdentifier, skillsetDefinitionId, level }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Reads an int from Data. A failed request throws, so a returned zero always comes from a
        /// successful response.
        /// </summary>
        public int GetSkillsetAssignmentCount( int userId, int skillsetDefinitionId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetAssignmentCount");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(url, new { userId, skillsetDefinitionId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of GetSkillsetAssignmentCount; the int from Data is returned as-is.
        /// </summary>
        public async Task<int> GetSkillsetAssignmentCountAsync( int userId, int skillsetDefinitionId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetAssignmentCount");
            var response = await SendPostRequestAsync<int, object>(url, new { userId, skillsetDefinitionId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Posts the bare userId and returns the Certification array from Data without changing it.
        /// </summary>
        public Base.SkillsetDefinitions.Certification[] GetCertifications( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetCertifications");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.Certification[], object>(url, userId, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        public async Task<Base.SkillsetDefinitions.Certification[]> GetCertificationsAsync( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetCertifications");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.Certification[], object>(url, userId, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Fetches one Certification chosen by certificationId; the reply type matches the one
        /// returned by GetCertifications.
        /// </summary>
        public Base.SkillsetDefinitions.Certification GetCertification( int userId, int certificationId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetCertification");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.Certification, object>(url, new { userId, certificationId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        public async Task<Base.SkillsetDefinitions.Certification> GetCertificationAsync( int userId, int certificationId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetCertification");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.Certification, object>(url, new { userId, certificationId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Unlike AddSkillsetDefinition, the input and the reply share the Certification type. The
        /// method returns Data and writes nothing back into the certification argument.
        /// </summary>
        public Base.SkillsetDefinitions.Certification AddCertification( int userId, Base.SkillsetDefinitions.Certification certification)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/AddCertification");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.Certification, object>(url, new { userId, certification }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of AddCertification.
        /// </summary>
        public async Task<Base.SkillsetDefinitions.Certification> AddCertificationAsync( int userId, Base.SkillsetDefinitions.Certification certification)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/AddCertification");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.Certification, object>(url, new { userId, certification }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Sends the whole Certification and returns nothing, the same pattern as
        /// UpdateSkillsetDefinition.
        /// </summary>
        public void UpdateCertification( int userId, Base.SkillsetDefinitions.Certification certification)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/UpdateCertification");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, certification }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        public async Task UpdateCertificationAsync( int userId, Base.SkillsetDefinitions.Certification certification)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/UpdateCertification");
            var response = await SendPostRequestAsync(url, new { userId, certification }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Deletes by certificationId through the non-generic overload; the only results are
        /// success or the thrown exception.
        /// </summary>
        public void DeleteCertification( int userId, int certificationId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/DeleteCertification");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, certificationId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        public async Task DeleteCertificationAsync( int userId, int certificationId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/DeleteCertification");
            var response = await SendPostRequestAsync(url, new { userId, certificationId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Returns UserCertificationAssignment entries for one member, a different type from the
        /// Certification records returned by GetCertifications.
        /// </summary>
        public Base.SkillsetDefinitions.UserCertificationAssignment[] GetUserCertifications( int userId, string userIdentifier)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetUserCertifications");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.UserCertificationAssignment[], object>(url, new { userId, userIdentifier }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        public async Task<Base.SkillsetDefinitions.UserCertificationAssignment[]> GetUserCertificationsAsync( int userId, string userIdentifier)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetUserCertifications");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.UserCertificationAssignment[], object>(url, new { userId, userIdentifier }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// The certification is named only by its certificationId, for example one taken from
        /// GetCertifications or AddCertification, and is linked to the member given by
        /// userIdentifier.
        /// </summary>
        public void AssignCertificationToUser( int userId, string userIdentifier, int certificationId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/AssignCertificationToUser");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, userIdentifier, certificationId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        public async Task AssignCertificationToUserAsync( int userId, string userIdentifier, int certificationId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/AssignCertificationToUser");
            var response = await SendPostRequestAsync(url, new { userId, userIdentifier, certificationId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Mirrors AssignCertificationToUser with the same three-property payload. Only the path
        /// tells the two apart, so these strings must not be swapped.
        /// </summary>
        public void RemoveCertificationFromUser( int userId, string userIdentifier, int certificationId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/RemoveCertificationFromUser");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, userIdentifier, certificationId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        public async Task RemoveCertificationFromUserAsync( int userId, string userIdentifier, int certificationId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/RemoveCertificationFromUser");
            var response = await SendPostRequestAsync(url, new { userId, userIdentifier, certificationId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Returns the raw bytes from Data with no decoding here. The whole export arrives in one
        /// response and is held in memory as a single array.
        /// </summary>
        public byte[] ExportSkillsMatrix( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/ExportSkillsMatrix");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(url, userId, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of ExportSkillsMatrix; the same bare-userId body, and the bytes are
        /// returned untouched.
        /// </summary>
        public async Task<byte[]> ExportSkillsMatrixAsync( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/ExportSkillsMatrix");
            var response = await SendPostRequestAsync<byte[], object>(url, userId, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Returns the int from Data. The same SkillsetUpdateRequest type is also sent by
        /// SubmitSelfAssessment, and the two calls differ only in path.
        /// </summary>
        public int SubmitSkillsetUpdateRequest( int userId, Base.SkillsetDefinitions.SkillsetUpdateRequest request)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/SubmitSkillsetUpdateRequest");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(url, new { userId, request }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        public async Task<int> SubmitSkillsetUpdateRequestAsync( int userId, Base.SkillsetDefinitions.SkillsetUpdateRequest request)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/SubmitSkillsetUpdateRequest");
            var response = await SendPostRequestAsync<int, object>(url, new { userId, request }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// status defaults to null and, when omitted, is sent as a null property. This method does
        /// no filtering of its own on status.
        /// </summary>
        public Base.SkillsetDefinitions.SkillsetUpdateRequest[] GetSkillsetUpdateRequests( int userId, string status = null)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetUpdateRequests");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetUpdateRequest[], object>(url, new { userId, status }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of GetSkillsetUpdateRequests; it keeps the same optional status default.
        /// </summary>
        public async Task<Base.SkillsetDefinitions.SkillsetUpdateRequest[]> GetSkillsetUpdateRequestsAsync( int userId, string status = null)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetUpdateRequests");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetUpdateRequest[], object>(url, new { userId, status }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Fetches one SkillsetUpdateRequest chosen by requestId.
        /// </summary>
        public Base.SkillsetDefinitions.SkillsetUpdateRequest GetSkillsetUpdateRequest( int userId, int requestId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetUpdateRequest");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetUpdateRequest, object>(url, new { userId, requestId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        public async Task<Base.SkillsetDefinitions.SkillsetUpdateRequest> GetSkillsetUpdateRequestAsync( int userId, int requestId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetUpdateRequest");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetUpdateRequest, object>(url, new { userId, requestId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// The decision maker is given by decidedByPeerId and decidedByName, both supplied by the
        /// caller rather than derived from userId. comment is passed through as given, including
        /// null.
        /// </summary>
        public void ApproveSkillsetUpdateRequest( int userId, int requestId, string comment, int decidedByPeerId, string decidedByName)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/ApproveSkillsetUpdateRequest");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, requestId, comment, decidedByPeerId, decidedByName }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        public async Task ApproveSkillsetUpdateRequestAsync( int userId, int requestId, string comment, int decidedByPeerId, string decidedByName)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/ApproveSkillsetUpdateRequest");
            var response = await SendPostRequestAsync(url, new { userId, requestId, comment, decidedByPeerId, decidedByName }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Same five-property payload as ApproveSkillsetUpdateRequest. Only the path separates
        /// approve from reject, so swapping the path strings would invert the outcome.
        /// </summary>
        public void RejectSkillsetUpdateRequest( int userId, int requestId, string comment, int decidedByPeerId, string decidedByName)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/RejectSkillsetUpdateRequest");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(url, new { userId, requestId, comment, decidedByPeerId, decidedByName }, true));

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Awaited form of RejectSkillsetUpdateRequest; keep its payload in step with the approve
        /// pair.
        /// </summary>
        public async Task RejectSkillsetUpdateRequestAsync( int userId, int requestId, string comment, int decidedByPeerId, string decidedByName)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/RejectSkillsetUpdateRequest");
            var response = await SendPostRequestAsync(url, new { userId, requestId, comment, decidedByPeerId, decidedByName }, true);

            if (!response.IsSuccess)
				throw response.GetException();
        }

        /// <summary>
        /// Returns documents of the TeamChannelDocumentExt type from the Documentation namespace
        /// for the given requestId; UploadSelfAssessmentProof returns the same type.
        /// </summary>
        public Base.Documentation.Documents.TeamChannelDocumentExt[] GetSkillsetUpdateRequestProofDocuments( int userId, int requestId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetUpdateRequestProofDocuments");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Documentation.Documents.TeamChannelDocumentExt[], object>(url, new { userId, requestId }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        public async Task<Base.Documentation.Documents.TeamChannelDocumentExt[]> GetSkillsetUpdateRequestProofDocumentsAsync( int userId, int requestId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSkillsetUpdateRequestProofDocuments");
            var response = await SendPostRequestAsync<Base.Documentation.Documents.TeamChannelDocumentExt[], object>(url, new { userId, requestId }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Posts the bare userId and returns the PeerSelfAssessmentStatus array from Data.
        /// </summary>
        public Base.SkillsetDefinitions.PeerSelfAssessmentStatus[] GetPeerSelfAssessmentStatuses( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetPeerSelfAssessmentStatuses");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.PeerSelfAssessmentStatus[], object>(url, userId, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        public async Task<Base.SkillsetDefinitions.PeerSelfAssessmentStatus[]> GetPeerSelfAssessmentStatusesAsync( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetPeerSelfAssessmentStatuses");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.PeerSelfAssessmentStatus[], object>(url, userId, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Takes no parameters and posts an empty anonymous object. It is the only operation in
        /// this class whose body carries no userId.
        /// </summary>
        public bool IsIncludedInSelfAssessment()
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/IsIncludedInSelfAssessment");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(url, new { }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			// A failed call throws rather than returning false, so a false result is an answer
			// from a successful response.
			return response.Data;
        }

        public async Task<bool> IsIncludedInSelfAssessmentAsync()
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/IsIncludedInSelfAssessment");
            var response = await SendPostRequestAsync<bool, object>(url, new { }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Returns a single SkillsetSelfAssessment for the bare userId body, not an array.
        /// </summary>
        public Base.SkillsetDefinitions.SkillsetSelfAssessment GetSelfAssessment( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSelfAssessment");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetSelfAssessment, object>(url, userId, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        public async Task<Base.SkillsetDefinitions.SkillsetSelfAssessment> GetSelfAssessmentAsync( int userId)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/GetSelfAssessment");
            var response = await SendPostRequestAsync<Base.SkillsetDefinitions.SkillsetSelfAssessment, object>(url, userId, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Sends a SkillsetUpdateRequest, the same type SubmitSkillsetUpdateRequest takes, and
        /// returns the int from Data.
        /// </summary>
        public int SubmitSelfAssessment( int userId, Base.SkillsetDefinitions.SkillsetUpdateRequest request)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/SubmitSelfAssessment");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(url, new { userId, request }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of SubmitSelfAssessment; the payload and result type are unchanged.
        /// </summary>
        public async Task<int> SubmitSelfAssessmentAsync( int userId, Base.SkillsetDefinitions.SkillsetUpdateRequest request)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/SubmitSelfAssessment");
            var response = await SendPostRequestAsync<int, object>(url, new { userId, request }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// The whole file buffer goes into the same anonymous object as fileName and requestId. The
        /// full content is therefore held in memory and sent in one POST, with no chunking here.
        /// The result is returned as a TeamChannelDocumentExt.
        /// </summary>
        public Base.Documentation.Documents.TeamChannelDocumentExt UploadSelfAssessmentProof( int userId, int requestId, string fileName, byte[] buffer)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/UploadSelfAssessmentProof");
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Base.Documentation.Documents.TeamChannelDocumentExt, object>(url, new { userId, requestId, fileName, buffer }, true));

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }

        /// <summary>
        /// Awaited form of UploadSelfAssessmentProof. The buffer is referenced from the payload
        /// object while the request is built, so changing it before the task finishes could alter
        /// what is sent.
        /// </summary>
        public async Task<Base.Documentation.Documents.TeamChannelDocumentExt> UploadSelfAssessmentProofAsync( int userId, int requestId, string fileName, byte[] buffer)
        {
            var url = EnviromentHelper.GetUri("esSkillsetDefinitions/UploadSelfAssessmentProof");
            var response = await SendPostRequestAsync<Base.Documentation.Documents.TeamChannelDocumentExt, object>(url, new { userId, requestId, fileName, buffer }, true);

            if (!response.IsSuccess)
				throw response.GetException();
			
			return response.Data;
        }
    }
}
