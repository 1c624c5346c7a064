/*
 * Provides the enterprise counterpart of the site-collection proxy: each method carries an
 * Enterprise_ prefix and targets the matching Enterprise_ endpoint in EnviromentHelper. Every call
 * runs an async request from the base class synchronously through AsyncHelpers.RunSync. A failed
 * result is turned into a plain Exception holding result.Error; otherwise the method returns
 * result.Data. Site collections are passed and returned as SharePointEnterpriseSiteCollection,
 * while disk-space figures still use SharePointSiteDiskSpace. Like its sibling, the class holds no
 * state, so each call stands alone.
 */
namespace TalleRex.CoreEsToServerProxy.Proxy
{
    using Base;
    using TalleRex.Base.BaseProxy.Base.Models;
    using Core.Common.Extensions;
    using TalleRex.Providers.SharePoint;
    using System;

    /// <summary>
    /// Adds no fields and no constructor, so it is built and configured the same way as any other
    /// ServiceProxy.
    /// </summary>
    public class HostedSharePointServerEnt : ServiceProxy
    {
        #region GetSupportedLanguages

        public int[] Enterprise_GetSupportedLanguages()
        {
            // RunSync blocks until the GET completes; the language identifiers are returned
            // straight from result.Data.
            var result =
                AsyncHelpers.RunSync(() => SendGetRequestAsync<int[]>(EnviromentHelper.Enterprise_GetSupportedLanguages));

            // Every method here throws the same bare Exception type, so the message text is the
            // only thing that tells failures apart.
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region GetSiteCollections

        public SharePointEnterpriseSiteCollection[] Enterprise_GetSiteCollections()
        {
            // The returned array is whatever the endpoint sends, with no filtering or sorting
            // here.
            var result =
                AsyncHelpers.RunSync(
                    () => SendGetRequestAsync<SharePointEnterpriseSiteCollection[]>(EnviromentHelper.Enterprise_GetSiteCollections));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region GetSiteCollection

        public SharePointEnterpriseSiteCollection Enterprise_GetSiteCollection(string url)
        {
            // The url is sent as the entire body with string as the body type argument, unlike the
            // object typing in the non-enterprise version.
            var result =
                AsyncHelpers.RunSync(
                    () =>
                        SendPostRequestAsync<SharePointEnterpriseSiteCollection, string>(
                            EnviromentHelper.Enterprise_GetSiteCollection, url));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region CreateSiteCollection

        public void Enterprise_CreateSiteCollection(SharePointEnterpriseSiteCollection siteCollection)
        {
            // Uses the overload without a result type, so the method only checks success and
            // returns nothing.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<SharePointEnterpriseSiteCollection>(EnviromentHelper.Enterprise_CreateSiteCollection,
                        siteCollection));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion

        #region UpdateQuotas

        public void Enterprise_UpdateQuotas(string url, long maxSize, long warningSize)
        {
            // The payload members url, maxSize and warningSize take their names from the
            // parameters, so a rename alters what the endpoint receives; the two sizes are sent
            // without any check that one is below the other.
            var result =
                AsyncHelpers.RunSync(
                    () =>
                        SendPostRequestAsync(EnviromentHelper.Enterprise_UpdateQuotas,
                            new { url, maxSize, warningSize }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion

        #region CalculateSiteCollectionsDiskSpace

        public SharePointSiteDiskSpace[] Enterprise_CalculateSiteCollectionsDiskSpace(string[] urls)
        {
            // One request carries the whole urls array, and the result array is passed back with
            // no matching against the inputs.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<SharePointSiteDiskSpace[], string[]>(
                        EnviromentHelper.Enterprise_CalculateSiteCollectionsDiskSpace, urls));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region DeleteSiteCollection

        public void Enterprise_DeleteSiteCollection(SharePointEnterpriseSiteCollection siteCollection)
        {
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<SharePointEnterpriseSiteCollection>(EnviromentHelper.Enterprise_DeleteSiteCollection,
                        siteCollection));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion

        #region BackupSiteCollection

        public string Enterprise_BackupSiteCollection(string url, string filename, bool zip)
        {
            // url, filename and zip are bundled into one anonymous object, and the string reply is
            // returned as received.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, object>(EnviromentHelper.Enterprise_BackupSiteCollection, new { url, filename, zip }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
            return result.Data;
        }

        #endregion

        #region RestoreSiteCollection

        public void Enterprise_RestoreSiteCollection(SharePointEnterpriseSiteCollection siteCollection, string filename)
        {
            // The full enterprise siteCollection is nested in the payload alongside filename.
            var result =
                AsyncHelpers.RunSync(
                    () =>
                        SendPostRequestAsync(EnviromentHelper.Enterprise_RestoreSiteCollection,
                            new { siteCollection, filename }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion

        #region GetTempFileBinaryChunk

        public byte[] Enterprise_GetTempFileBinaryChunk(string path, int offset, int length)
        {
            // The content variant of the POST helper yields raw bytes in result.Data; path, offset
            // and length are forwarded unchecked, so bounds are left to the endpoint.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostContentRequestAsync(EnviromentHelper.Enterprise_GetTempFileBinaryChunk,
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
        /// Marked virtual like its non-enterprise counterpart, and the only overridable method in
        /// this class.
        /// </summary>
        public virtual string Enterprise_AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk)
        {
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, object>(EnviromentHelper.Enterprise_AppendTempFileBinaryChunk,
                        new { fileName, path, chunk }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region GetSiteCollectionSize

        public long Enterprise_GetSiteCollectionSize(string url)
        {
            // The endpoint reports the size as text, and ToLong converts it only after a
            // successful result; its handling of bad text is up to that extension.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync<string, string>(EnviromentHelper.Enterprise_GetSiteCollectionSize, url));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data.ToLong();
        }

        #endregion

        #region SetPeoplePickerOu

        public void Enterprise_SetPeoplePickerOu(string site, string ou)
        {
            // site and ou form the payload, and a successful call returns nothing.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendPostRequestAsync(EnviromentHelper.Enterprise_SetPeoplePickerOu,
                        new { site, ou }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }
        #endregion  
    }
}
