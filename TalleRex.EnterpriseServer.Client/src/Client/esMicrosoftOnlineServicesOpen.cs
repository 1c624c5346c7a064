using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
	/// <summary>
	/// Client proxy for public anonymous Azure Office App Consent Approval actions.
	/// </summary>
	public partial class esMicrosoftOnlineServicesOpen : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		#region Azure Office App Consent Approval

		public AzureAppConsentApprovalRequestInfo GetConsentApprovalByLink(string linkCode, string ipAddress)
		{
			// Sync wrapper: blocks the calling thread via AsyncHelpers.RunSync until the POST
			// completes. Both fields go in one anonymous object, so the server receives them as
			// named JSON-style members; renaming a local renames the wire field.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureAppConsentApprovalRequestInfo, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetConsentApprovalByLink"), new
			{
				linkCode,
				ipAddress
			}));

			// A failed call never returns partial data; the failure surfaces as the exception
			// carried by the result, so callers see one error path for sync and async variants.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Async twin of GetConsentApprovalByLink; same route and payload shape, so a change to one
		/// must be mirrored in the other.
		/// </summary>
		public async Task<AzureAppConsentApprovalRequestInfo> GetConsentApprovalByLinkAsync(string linkCode, string ipAddress)
		{
			var result = await SendPostRequestAsync<AzureAppConsentApprovalRequestInfo, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetConsentApprovalByLink"), new
			{
				linkCode,
				ipAddress
			});
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Approve and reject share one route; the approve flag selects the decision, and comment
		/// and ipAddress travel with it in the same body.
		/// </summary>
		public string DecideConsentByLink(string linkCode, bool approve, string comment, string ipAddress)
		{
			// The string returned is whatever the service sends back for the decision; this proxy
			// does not interpret it.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/DecideConsentByLink"), new
			{
				linkCode,
				approve,
				comment,
				ipAddress
			}));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Async twin of DecideConsentByLink; the payload member names must stay identical to the
		/// sync version.
		/// </summary>
		public async Task<string> DecideConsentByLinkAsync(string linkCode, bool approve, string comment, string ipAddress)
		{
			var result = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/DecideConsentByLink"), new
			{
				linkCode,
				approve,
				comment,
				ipAddress
			});
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		#endregion

		#region VerifyId Callback

		/// <summary>
		/// Processes Entra Verified ID issuance callback.
		/// </summary>
		/// <param name="state">The state parameter for identifying the request.</param>
		/// <param name="apiKey">The API key for security validation.</param>
		/// <param name="requestStatus">The status of the issuance request.</param>
		public void VerifiedIdCallback(string state, string apiKey, string requestStatus)
		{
			// This overload posts without a response type, so only success or failure is observed
			// and no data is returned.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/VerifiedIdCallback"), new
			{
				state,
				apiKey,
				requestStatus
			}));

			// Without this check a rejected callback would be silently dropped, since there is no
			// return value to inspect.
			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Processes Entra Verified ID issuance callback asynchronously.
		/// </summary>
		/// <param name="state">The state parameter for identifying the request.</param>
		/// <param name="apiKey">The API key for security validation.</param>
		/// <param name="requestStatus">The status of the issuance request.</param>
		public async Task VerifiedIdCallbackAsync(string state, string apiKey, string requestStatus)
		{
			// Same payload as the sync callback; state lets the service match this call to an
			// earlier request.
			var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/VerifiedIdCallback"), new
			{
				state,
				apiKey,
				requestStatus
			});
			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Processes Entra Verified ID presentation callback.
		/// </summary>
		/// <param name="state">The state parameter for identifying the request.</param>
		/// <param name="apiKey">The API key for security validation.</param>
		/// <param name="requestStatus">The status of the presentation request.</param>
		/// <param name="matchConfidenceScore">The face match confidence score.</param>
		public void VerifiedIdPresentationCallback(string state, string apiKey, string requestStatus, double? matchConfidenceScore)
		{
			// matchConfidenceScore is nullable, so a presentation without a score still posts,
			// carrying a null member.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/VerifiedIdPresentationCallback"), new
			{
				state,
				apiKey,
				requestStatus,
				matchConfidenceScore
			}));

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Processes Entra Verified ID presentation callback asynchronously.
		/// </summary>
		/// <param name="state">The state parameter for identifying the request.</param>
		/// <param name="apiKey">The API key for security validation.</param>
		/// <param name="requestStatus">The status of the presentation request.</param>
		/// <param name="matchConfidenceScore">The face match confidence score.</param>
		public async Task VerifiedIdPresentationCallbackAsync(string state, string apiKey, string requestStatus, double? matchConfidenceScore)
		{
			// Async twin of VerifiedIdPresentationCallback; keep the four member names in step
			// with the sync version.
			var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/VerifiedIdPresentationCallback"), new
			{
				state,
				apiKey,
				requestStatus,
				matchConfidenceScore
			});
			if (!result.IsSuccess)
				throw result.GetException();
		}
		#endregion

		#region Cloud Agreement

		/// <summary>
		/// Gets the Cloud Agreement legal document HTML for preview.
		/// </summary>
		/// <param name="acceptanceId">The acceptance ID.</param>
		/// <returns>HTML bytes of the agreement legal document.</returns>
		public byte[] GetMSCloudAgreementForm(string acceptanceId)
		{
			// The acceptance ID is posted as the bare request body rather than wrapped in an
			// object, unlike the link-code calls above, so the server route must accept a plain
			// value.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetMSCloudAgreementForm"), acceptanceId));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the Cloud Agreement legal document HTML asynchronously.
		/// </summary>
		/// <param name="acceptanceId">The acceptance ID.</param>
		/// <returns>HTML bytes of the agreement legal document.</returns>
		public async Task<byte[]> GetMSCloudAgreementFormAsync(string acceptanceId)
		{
			// Async twin of GetMSCloudAgreementForm; also posts the bare acceptance ID.
			var result = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetMSCloudAgreementForm"), acceptanceId);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the CloudAgreementModel data for rendering the form.
		/// </summary>
		/// <param name="acceptanceId">The acceptance ID.</param>
		/// <returns>The CloudAgreementModel containing agreement and pricing data.</returns>
		public CloudAgreementModel GetMSCloudAgreementModel(string acceptanceId)
		{
			// Returns the data model rather than rendered bytes; the caller renders the form from
			// it.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<CloudAgreementModel, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetMSCloudAgreementModel"), acceptanceId));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the CloudAgreementModel data for rendering the form asynchronously.
		/// </summary>
		/// <param name="acceptanceId">The acceptance ID.</param>
		/// <returns>The CloudAgreementModel containing agreement and pricing data.</returns>
		public async Task<CloudAgreementModel> GetMSCloudAgreementModelAsync(string acceptanceId)
		{
			var result = await SendPostRequestAsync<CloudAgreementModel, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetMSCloudAgreementModel"), acceptanceId);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the CloudAgreementModel data by link code for anonymous users.
		/// </summary>
		/// <param name="linkCode">The link code to identify the acceptance.</param>
		/// <returns>The CloudAgreementModel containing agreement and pricing data.</returns>
		public CloudAgreementModel GetMSCloudAgreementModelByCode(string linkCode)
		{
			// Looks up the agreement by link code instead of acceptance ID, posted as a bare value
			// like the other single-argument calls.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<CloudAgreementModel, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetMSCloudAgreementModelByCode"), linkCode));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the CloudAgreementModel data by link code asynchronously.
		/// </summary>
		/// <param name="linkCode">The link code to identify the acceptance.</param>
		/// <returns>The CloudAgreementModel containing agreement and pricing data.</returns>
		public async Task<CloudAgreementModel> GetMSCloudAgreementModelByCodeAsync(string linkCode)
		{
			var result = await SendPostRequestAsync<CloudAgreementModel, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetMSCloudAgreementModelByCode"), linkCode);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the PDF document for a completed agreement.
		/// </summary>
		/// <param name="id">The agreement ID.</param>
		/// <returns>PDF bytes of the agreement.</returns>
		public byte[] GetCloudAgreementPdf(string id)
		{
			// The id is posted as the bare body; the returned bytes are passed through unchanged.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetCloudAgreementPdf"), id));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the PDF document for a completed agreement asynchronously.
		/// </summary>
		/// <param name="id">The agreement ID.</param>
		/// <returns>PDF bytes of the agreement.</returns>
		public async Task<byte[]> GetCloudAgreementPdfAsync(string id)
		{
			var result = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetCloudAgreementPdf"), id);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Accepts a Microsoft Cloud Agreement.
		/// </summary>
		/// <param name="acceptance">The acceptance data from the signer.</param>
		/// <returns>Bytes returned by the service.</returns>
		public byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance)
		{
			// The whole acceptance object is serialized as the body; the bytes returned are
			// whatever the service produces on acceptance.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/AcceptCloudAgreement"), acceptance));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Accepts a Microsoft Cloud Agreement asynchronously.
		/// </summary>
		/// <param name="acceptance">The acceptance data from the signer.</param>
		/// <returns>Bytes returned by the service.</returns>
		public async Task<byte[]> AcceptCloudAgreementAsync(CloudAgreementAcceptance acceptance)
		{
			var result = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/AcceptCloudAgreement"), acceptance);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		#endregion

		#region Enhanced Attestation

		/// <summary>
		/// Creates an enhanced attestation request using Microsoft Entra Verified ID.
		/// </summary>
		/// <param name="acceptanceId">The acceptance ID.</param>
		/// <param name="firstName">Signatory first name.</param>
		/// <param name="lastName">Signatory last name.</param>
		/// <param name="email">Signatory email.</param>
		/// <param name="phoneNumber">Signatory phone number in E.164 format.</param>
		/// <returns>Guid state for callback matching.</returns>
		public Guid CreateEnhancedAttestation(string acceptanceId, string firstName, string lastName, string email, string phoneNumber)
		{
			// The returned Guid is the state later echoed by the Verified ID callbacks, so the
			// caller must keep it to match the callback to this attestation.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Guid, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/CreateEnhancedAttestation"),
				new { acceptanceId, firstName, lastName, email, phoneNumber }));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Creates an enhanced attestation request asynchronously.
		/// </summary>
		public async Task<Guid> CreateEnhancedAttestationAsync(string acceptanceId, string firstName, string lastName, string email, string phoneNumber)
		{
			// Async twin of CreateEnhancedAttestation; the five member names must match the sync
			// payload.
			var result = await SendPostRequestAsync<Guid, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/CreateEnhancedAttestation"),
				new { acceptanceId, firstName, lastName, email, phoneNumber });
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the status of an enhanced attestation.
		/// </summary>
		/// <param name="acceptanceId">The acceptance ID.</param>
		/// <returns>The attestation status string.</returns>
		public string GetEnhancedAttestationStatus(string acceptanceId)
		{
			// Status comes back as a plain string; this proxy does not parse or validate it.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetEnhancedAttestationStatus"),
				acceptanceId));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the status of an enhanced attestation asynchronously.
		/// </summary>
		public async Task<string> GetEnhancedAttestationStatusAsync(string acceptanceId)
		{
			var result = await SendPostRequestAsync<string, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetEnhancedAttestationStatus"),
				acceptanceId);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Finalizes an enhanced attestation.
		/// </summary>
		/// <param name="acceptance">The acceptance data with signatory details.</param>
		/// <returns>Bytes returned by the service.</returns>
		public byte[] FinalizeEnhancedAttestation(CloudAgreementAcceptance acceptance)
		{
			// Finalizing reuses the CloudAgreementAcceptance shape from AcceptCloudAgreement but
			// posts to a separate route.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/FinalizeEnhancedAttestation"),
				acceptance));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Finalizes an enhanced attestation asynchronously.
		/// </summary>
		public async Task<byte[]> FinalizeEnhancedAttestationAsync(CloudAgreementAcceptance acceptance)
		{
			var result = await SendPostRequestAsync<byte[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/FinalizeEnhancedAttestation"),
				acceptance);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		#endregion

		#region eDiscovery Search Export

		/// <summary>
		/// Gets the eDiscovery export ZIP filename for the selected link code.
		/// </summary>
		public string GetEDiscoverySearchResultFileName(string linkCode, string ipAddress)
		{
			// The file name is fetched on its own so a caller can name the download before pulling
			// any chunks.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetEDiscoverySearchResultFileName"), new
			{
				linkCode,
				ipAddress
			}));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the eDiscovery export ZIP filename for the selected link code asynchronously.
		/// </summary>
		public async Task<string> GetEDiscoverySearchResultFileNameAsync(string linkCode, string ipAddress)
		{
			var result = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetEDiscoverySearchResultFileName"), new
			{
				linkCode,
				ipAddress
			});

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Gets the next chunk for the eDiscovery export stream by link code.
		/// </summary>
		public byte[] GetEDiscoverySearchResultChunk(string linkCode, string ipAddress, long offset, int length)
		{
			// Each chunk call carries the link code and caller IP again, because no session state
			// is kept between chunk requests. offset is a long, so exports past 2 GB can be
			// addressed, while length is an int per chunk. For example, with 1 MB chunks the third
			// request uses offset 2,097,152 and length 1,048,576.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetEDiscoverySearchResultChunk"), new
			{
				linkCode,
				ipAddress,
				offset,
				length
			}));

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			// The returned array may be shorter than length; a caller advances offset by the bytes
			// actually received rather than by the requested length.
			return result.Data;
		}

		/// <summary>
		/// Gets the next chunk for the eDiscovery export stream by link code asynchronously.
		/// </summary>
		public async Task<byte[]> GetEDiscoverySearchResultChunkAsync(string linkCode, string ipAddress, long offset, int length)
		{
			// Async twin of GetEDiscoverySearchResultChunk; offset and length semantics are the
			// same.
			var result = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/GetEDiscoverySearchResultChunk"), new
			{
				linkCode,
				ipAddress,
				offset,
				length
			});

			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		#endregion
	}
}
