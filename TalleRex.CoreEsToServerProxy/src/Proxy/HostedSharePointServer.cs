/*
 * Wraps remote site-collection operations as blocking calls built on ServiceProxy. Each method
 * picks its endpoint from EnviromentHelper and sends its arguments through one of the base class's
 * GET or POST helpers. It then waits for the task with AsyncHelpers.RunSync and checks the
 * result's IsSuccess. A failed result becomes a plain Exception carrying result.Error; otherwise
 * the method returns result.Data or nothing. The methods keep no state of their own, and no call
 * depends on another having run first.
 */
namespace TalleRex.CoreEsToServerProxy.Proxy
{
    using Base;
    using TalleRex.Base.BaseProxy.Base.Models;
    using Core.Common.Extensions;
    using TalleRex.Providers.SharePoint;
    using System;

    /// <summary>
    /// Declares no fields, so everything a request needs beyond its arguments comes from the
    /// ServiceProxy base class.
    /// </summary>
    public class HostedSharePointServer : ServiceProxy
    {
        #region GetSupportedLanguages

        public int[] GetSupportedLanguages()
        {
            // RunSync blocks the calling thread until the GET finishes; Data is read only after
            // the success check below.
            var result =
                AsyncHelpers.RunSync(() => SendGetRequestAsync<int[]>(EnviromentHelper.GetSupportedLanguages));

            // Failures surface as System.Exception with the remote error text as the message, so
            // callers cannot tell one failure from another by exception type.
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region GetSiteCollections

        public SharePointSiteCollection[] GetSiteCollections()
        {
            var result =
                AsyncHelpers.RunSync(() => SendGetRequestAsync<SharePointSiteCollection[]>(EnviromentHelper.GetSiteCollections));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region GetSiteCollection

        public SharePointSiteCollection GetSiteCollection(string url)
        {
            // The url string is the whole request body, passed with object as the body type
            // argument rather than wrapped in an anonymous object.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<SharePointSiteCollection, object>(EnviromentHelper.GetSiteCollection, url));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region CreateSiteCollection

        public void CreateSiteCollection(SharePointSiteCollection siteCollection)
        {
            // The single-type-argument overload is used because nothing comes back; only IsSuccess
            // and Error are read from the result.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<SharePointSiteCollection>(EnviromentHelper.CreateSiteCollection, siteCollection));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion

        #region UpdateQuotas

        public void UpdateQuotas(string url, long maxSize, long warningSize)
        {
            // The anonymous object takes its member names from the parameters, so renaming url,
            // maxSize or warningSize changes the member names in the payload.
            var result =
                AsyncHelpers.RunSync(() => SendPostRequestAsync(
                    EnviromentHelper.UpdateQuotas,
                    new { url, maxSize, warningSize }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion

        #region CalculateSiteCollectionsDiskSpace

        public SharePointSiteDiskSpace[] CalculateSiteCollectionsDiskSpace(string[] urls)
        {
            // All urls go out in one request, and the returned array is handed back as is, with no
            // check against the length or order of urls.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<SharePointSiteDiskSpace[], string[]>(
                        EnviromentHelper.CalculateSiteCollectionsDiskSpace, urls));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region DeleteSiteCollection

        public void DeleteSiteCollection(SharePointSiteCollection siteCollection)
        {
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<SharePointSiteCollection>(EnviromentHelper.DeleteSiteCollection, siteCollection));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion

        #region BackupSiteCollection

        public string BackupSiteCollection(string url, string filename, bool zip)
        {
            // The zip flag travels beside url and filename, and the string in result.Data is
            // returned unchanged.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, object>(EnviromentHelper.BackupSiteCollection, new { url, filename, zip }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        #endregion

        #region RestoreSiteCollection

        public void RestoreSiteCollection(SharePointSiteCollection siteCollection, string filename)
        {
            // The whole siteCollection object is nested in the payload next to filename.
            var result =
                AsyncHelpers.RunSync(
                    () =>
                        SendPostRequestAsync(EnviromentHelper.RestoreSiteCollection,
                            new { siteCollection, filename }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion

        #region GetTempFileBinaryChunk

        public byte[] GetTempFileBinaryChunk(string path, int offset, int length)
        {
            // Uses the content variant of the POST helper because the response is raw bytes rather
            // than a model; offset and length are forwarded without any range check here.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostContentRequestAsync(EnviromentHelper.HostedSharePointServerGetTempFileBinaryChunk,
                        new { path, offset, length }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }
        #endregion

        #region AppendTempFileBinaryChunk
        /// <summary>
        /// This is the only virtual member of the class, so a subclass can replace how a chunk is
        /// appended while the other calls stay fixed.
        /// </summary>
        public virtual string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk)
        {
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, object>(EnviromentHelper.HostedSharePointServerAppendTempFileBinaryChunk,
                        new { fileName, path, chunk }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }
        #endregion

        #region GetSiteCollectionSize

        public long GetSiteCollectionSize(string url)
        {
            // The size comes back as a string and is converted by the ToLong extension only after
            // the success check; how non-numeric text is treated is up to that extension.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, string>(EnviromentHelper.GetSiteCollectionSize, url));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data.ToLong();
        }

        #endregion
        #region SetPeoplePickerOu
        public void SetPeoplePickerOu(string site, string ou)
        {
            // site and ou are sent as named members of one payload, and a successful call returns
            // nothing.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.SetPeoplePickerOu,
                        new { site, ou }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }
        #endregion
    }
}
