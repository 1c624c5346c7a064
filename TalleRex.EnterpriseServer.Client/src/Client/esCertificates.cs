/*
 * Wraps each remote certificate operation as a pair of methods, one blocking and one returning a
 * Task, and both post to the same relative endpoint under esCertificates. Every method builds the
 * address with EnviromentHelper.GetUri and sends either a bare value or an anonymous object of
 * named arguments through the inherited SendPostRequestAsync. It then inspects the returned
 * result: when IsSuccess is false it throws the exception from GetException, and otherwise it
 * returns Data unchanged, or nothing for the void operations. The blocking versions run the same
 * request through AsyncHelpers.RunSync, so they hold the calling thread until the reply arrives.
 * None of the shown members keeps state of its own, and none needs another to have run first.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
namespace TalleRex.EnterpriseServer.Client;
public partial class esCertificates : ServiceProxy
{
      /// <summary>
      /// startRow and maximumRows pass through untouched, and this code does no page arithmetic:
      /// for example, startRow 20 and maximumRows 10 are sent as 20 and 10. tags, showDeleted and
      /// the filter and sort strings travel in the same object, so every criterion reaches the
      /// endpoint in one request.
      /// </summary>
      public CertificatesPaged GetCertificatesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false)
      {
            // The lambda defers the request so RunSync can start it and wait on it. The payload is
            // built from the anonymous object's property names, so renaming one changes what is
            // sent even if the parameter keeps its name. fillUserAccess is always included, so a
            // caller that omits it sends false explicitly.
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<CertificatesPaged, object>(EnviromentHelper.GetUri("esCertificates/GetCertificatesPaged"), new { userId = userId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, tags = tags, showDeleted = showDeleted, fillUserAccess = fillUserAccess }) );
		  // The check runs after RunSync has returned, so the exception from GetException is
		  // thrown on the caller's thread. Data is never read when the request failed.
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     /// <summary>
     /// Uses the same endpoint and payload as the blocking overload. The nullable return type marks
     /// that Data is handed back without a null check, which is true of the blocking overload as
     /// well, since both return Data as it arrives.
     /// </summary>
     public async Task<CertificatesPaged?> GetCertificatesPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false)
     {
           var result = await SendPostRequestAsync<CertificatesPaged, object>(EnviromentHelper.GetUri("esCertificates/GetCertificatesPaged"), new { userId = userId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, tags = tags, showDeleted = showDeleted, fillUserAccess = fillUserAccess });
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      public int GetActiveCertificatesCountByUserId(int userId)
      {
            // The user id is posted as the bare body rather than inside an anonymous object,
            // unlike the paged query, so the endpoint receives a single value.
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCertificates/GetActiveCertificatesCountByUserId"), userId) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<int> GetActiveCertificatesCountByUserIdAsync(int userId)
     {
           var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCertificates/GetActiveCertificatesCountByUserId"), userId);
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// Posts every field of the new certificate in one request, including the raw bytes in cert
      /// and the password alongside them. The integer returned is whatever Data holds on success.
      /// </summary>
      public int AddCertificate(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password)
      {
            // The dates and the createdBy and updatedBy ids are taken from the caller, not filled
            // in here, so the values passed are exactly the values sent.
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCertificates/AddCertificate"), new { description = description, isPrivate = isPrivate, userId = userId, tagTypes = tagTypes, linkedItemType = linkedItemType, createdDate = createdDate, updatedDate = updatedDate, createdBy = createdBy, updatedBy = updatedBy, cert = cert, password = password }) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<int> AddCertificateAsync(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password)
     {
           var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCertificates/AddCertificate"), new { description = description, isPrivate = isPrivate, userId = userId, tagTypes = tagTypes, linkedItemType = linkedItemType, createdDate = createdDate, updatedDate = updatedDate, createdBy = createdBy, updatedBy = updatedBy, cert = cert, password = password });
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// Delete, disable and enable share one shape: the bare id is posted through the untyped
      /// SendPostRequestAsync. Since nothing comes back, finishing without an exception is the only
      /// sign of success the caller gets.
      /// </summary>
      public void DeleteCertificate(int id)
      {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/DeleteCertificate"), id));
		  if(!result.IsSuccess){
				throw result.GetException();
			}
     }
     public async Task DeleteCertificateAsync(int id)
     {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/DeleteCertificate"), id);
           if(!result.IsSuccess){
				throw result.GetException();
			}
     }
        
      /// <summary>
      /// Identical to DeleteCertificate apart from the endpoint path, so that string alone decides
      /// which state change is requested.
      /// </summary>
      public void DisableCertificate(int id)
      {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/DisableCertificate"), id));
		  if(!result.IsSuccess){
				throw result.GetException();
			}
     }
     public async Task DisableCertificateAsync(int id)
     {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/DisableCertificate"), id);
           if(!result.IsSuccess){
				throw result.GetException();
			}
     }
        
      public void EnableCertificate(int id)
      {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/EnableCertificate"), id));
		  if(!result.IsSuccess){
				throw result.GetException();
			}
     }
     public async Task EnableCertificateAsync(int id)
     {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/EnableCertificate"), id);
           if(!result.IsSuccess){
				throw result.GetException();
			}
     }
        
      /// <summary>
      /// Returns Data as received. This method adds no check of its own, so a successful reply
      /// without a certificate reaches the caller as whatever Data holds.
      /// </summary>
      public Certificate GetCertificateById(int id)
      {
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<Certificate, object>(EnviromentHelper.GetUri("esCertificates/GetCertificateById"), id) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<Certificate> GetCertificateByIdAsync(int id)
     {
           var result = await SendPostRequestAsync<Certificate, object>(EnviromentHelper.GetUri("esCertificates/GetCertificateById"), id);
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// The whole history arrives as one array in a single request, with no paging parameters,
      /// unlike GetCertificatesLogPaged.
      /// </summary>
      public CertificateHistory[] GetCertificatesHistory(int id)
      {
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<CertificateHistory[], object>(EnviromentHelper.GetUri("esCertificates/GetCertificatesHistory"), id) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<CertificateHistory[]> GetCertificatesHistoryAsync(int id)
     {
           var result = await SendPostRequestAsync<CertificateHistory[], object>(EnviromentHelper.GetUri("esCertificates/GetCertificatesHistory"), id);
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// Unlike UpdateCertificateWithTags, this payload carries userId, createdDate and updatedDate
      /// but no tags, so a tag change has to go through the other endpoint.
      /// </summary>
      public void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, byte[] cert, string password)
      {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/UpdateCertificate"), new { certificateId = certificateId, description = description, isPrivate = isPrivate, userId = userId, createdDate = createdDate, updatedDate = updatedDate, updatedBy = updatedBy, cert = cert, password = password }));
		  if(!result.IsSuccess){
				throw result.GetException();
			}
     }
     public async Task UpdateCertificateAsync(int certificateId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, byte[] cert, string password)
     {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/UpdateCertificate"), new { certificateId = certificateId, description = description, isPrivate = isPrivate, userId = userId, createdDate = createdDate, updatedDate = updatedDate, updatedBy = updatedBy, cert = cert, password = password });
           if(!result.IsSuccess){
				throw result.GetException();
			}
     }
        
      /// <summary>
      /// Sends selectedTags with the edited fields, but userId and both dates are left out, so they
      /// are not part of this request at all.
      /// </summary>
      public void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password)
      {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/UpdateCertificateWithTags"), new { certificateId = certificateId, description = description, isPrivate = isPrivate, selectedTags = selectedTags, updatedBy = updatedBy, cert = cert, password = password }));
		  if(!result.IsSuccess){
				throw result.GetException();
			}
     }
     public async Task UpdateCertificateWithTagsAsync(int certificateId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password)
     {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/UpdateCertificateWithTags"), new { certificateId = certificateId, description = description, isPrivate = isPrivate, selectedTags = selectedTags, updatedBy = updatedBy, cert = cert, password = password });
           if(!result.IsSuccess){
				throw result.GetException();
			}
     }
        
      /// <summary>
      /// A paged query scoped to one certificate by certificateId. The filter, sort and row bounds
      /// pass through unchanged as in GetCertificatesPaged, but there is no tag or deleted filter.
      /// </summary>
      public CertificatesLogPaged GetCertificatesLogPaged(int certificateId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
      {
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<CertificatesLogPaged, object>(EnviromentHelper.GetUri("esCertificates/GetCertificatesLogPaged"), new { certificateId = certificateId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<CertificatesLogPaged> GetCertificatesLogPagedAsync(int certificateId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
     {
           var result = await SendPostRequestAsync<CertificatesLogPaged, object>(EnviromentHelper.GetUri("esCertificates/GetCertificatesLogPaged"), new { certificateId = certificateId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows });
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// The certificate content comes back as a byte array in Data. The blocking and awaited forms
      /// return the same value; only the awaited signature admits null openly.
      /// </summary>
      public byte[] GetCertificateValueById(int id)
      {
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCertificates/GetCertificateValueById"), id) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<byte[]?> GetCertificateValueByIdAsync(int id)
     {
           var result = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCertificates/GetCertificateValueById"), id);
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// passwordRequestType is posted next to the id in one object, so the endpoint receives both
      /// together. This code neither checks nor transforms the returned string.
      /// </summary>
      public string GetPasswordValueById(int id, PasswordRequestType passwordRequestType)
      {
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esCertificates/GetPasswordValueById"), new { id = id, passwordRequestType = passwordRequestType }) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<string?> GetPasswordValueByIdAsync(int id, PasswordRequestType passwordRequestType)
     {
           var result = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esCertificates/GetPasswordValueById"), new { id = id, passwordRequestType = passwordRequestType });
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// version is a free string sent unchanged. Nothing here parses or validates it, so any check
      /// of its form happens beyond this method.
      /// </summary>
      public byte[] GetCertificateValueByIdVersion(int id, string version)
      {
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCertificates/GetCertificateValueByIdVersion"), new { id = id, version = version }) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<byte[]?> GetCertificateValueByIdVersionAsync(int id, string version)
     {
           var result = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCertificates/GetCertificateValueByIdVersion"), new { id = id, version = version });
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// All ids share one required flag and go out in a single request. An empty array is still
      /// posted, because nothing here checks its length.
      /// </summary>
      public void SetRequiresAuthorization(int[] ids, bool required)
      {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/SetRequiresAuthorization"), new { ids = ids, required = required }));
		  if(!result.IsSuccess){
				throw result.GetException();
			}
     }
     public async Task SetRequiresAuthorizationAsync(int[] ids, bool required)
     {
            var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esCertificates/SetRequiresAuthorization"), new { ids = ids, required = required });
           if(!result.IsSuccess){
				throw result.GetException();
			}
     }
        
      /// <summary>
      /// ids and types are sent as two separate arrays in one object, and one byte array comes
      /// back. The export for every requested certificate therefore arrives as a single block of
      /// bytes.
      /// </summary>
      public byte[] ExportCertificates(int[] ids, CertificatesExportTypes[] types)
      {
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCertificates/ExportCertificates"), new { ids = ids, types = types }) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<byte[]?> ExportCertificatesAsync(int[] ids, CertificatesExportTypes[] types)
     {
           var result = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCertificates/ExportCertificates"), new { ids = ids, types = types });
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
        
      /// <summary>
      /// The ids array is the bare body, and a single bool comes back for the whole set rather than
      /// one per id. From this result alone the caller cannot tell which id it concerns.
      /// </summary>
      public bool CheckCertificatesAccess(int[] ids)
      {
            var result = AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCertificates/CheckCertificatesAccess"), ids) );
		  if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
     public async Task<bool> CheckCertificatesAccessAsync(int[] ids)
     {
           var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCertificates/CheckCertificatesAccess"), ids);
           if(!result.IsSuccess){
				throw result.GetException();
			}
			return result.Data;
     }
}
