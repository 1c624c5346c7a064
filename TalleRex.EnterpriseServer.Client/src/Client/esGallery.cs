/*
 * Wraps gallery endpoints on the enterprise server as pairs of client methods, one blocking and
 * one awaitable, that post the same payload to the same relative path. Each method builds the
 * endpoint URI with EnviromentHelper.GetUri and passes the payload to the inherited
 * SendPostRequestAsync. It then checks IsSuccess: on failure it throws the exception that
 * response.GetException supplies, otherwise it returns response.Data or nothing. The blocking
 * variants send the same request through AsyncHelpers.RunSync, so the two forms of a call differ
 * in how the caller waits.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

namespace TalleRex.EnterpriseServer.Client;
public partial class esGallery : ServiceProxy
{
    #region Albums

    /// <summary>
    /// Anonymous-object payloads take their member names from the parameter names through C#
    /// projection initializers, so renaming userId, tagType, fillUserAccess or linkedItemId here
    /// changes the field names that are sent. For example, a call with only userId 7 builds an
    /// object whose members are userId 7, tagType null, fillUserAccess false and linkedItemId null.
    /// </summary>
    public GalleryAlbumViewModel[] GetAlbumsByUserId(int userId, string tagType = null, bool fillUserAccess = false, int? linkedItemId = null)
    {
        // RunSync receives a lambda rather than a started task, so the request is created only
        // when the helper invokes it. The first generic argument, GalleryAlbumViewModel[], types
        // Data, and object is the declared payload type.
        ApiResponse<GalleryAlbumViewModel[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GalleryAlbumViewModel[], object>(EnviromentHelper.GetUri("esGallery/GetAlbumsByUserId"),
            new {
                userId, tagType, fillUserAccess, linkedItemId
            }));
        // The failure check runs before Data is read, so a caller never gets Data from an
        // unsuccessful response; the exception GetException returns is thrown from this method.
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Same request as GetAlbumsByUserId, but awaited, so the exception from GetException reaches
    /// the caller through the returned task rather than directly on the calling thread.
    /// </summary>
    public async Task<GalleryAlbumViewModel[]> GetAlbumsByUserIdAsync(int userId, string tagType = null, bool fillUserAccess = false, int? linkedItemId = null)
    {
        ApiResponse<GalleryAlbumViewModel[]> response = await SendPostRequestAsync<GalleryAlbumViewModel[], object>(EnviromentHelper.GetUri("esGallery/GetAlbumsByUserId"),
            new {
                userId, tagType, fillUserAccess, linkedItemId
            });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Unlike the album queries, the payload here is the bare userId value with no member name;
    /// wrapping it as new { userId } would change what is sent.
    /// </summary>
    public int GetImagesCountByUserId(int userId)
    {
        ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esGallery/GetImagesCountByUserId"),
            userId));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Awaitable form of GetImagesCountByUserId; it sends the same bare integer and returns the
    /// count from Data.
    /// </summary>
    public async Task<int> GetImagesCountByUserIdAsync(int userId)
    {
        ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esGallery/GetImagesCountByUserId"),
            userId);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// As with the image count, galleryAlbumId goes out as a bare long rather than a named member,
    /// and the album's images come back as the array in Data.
    /// </summary>
    public GalleryAlbumImageViewModel[] GetAlbumImages(long galleryAlbumId)
    {
        ApiResponse<GalleryAlbumImageViewModel[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GalleryAlbumImageViewModel[], object>(EnviromentHelper.GetUri("esGallery/GetAlbumImages"),
            galleryAlbumId));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    public async Task<GalleryAlbumImageViewModel[]> GetAlbumImagesAsync(long galleryAlbumId)
    {
        ApiResponse<GalleryAlbumImageViewModel[]> response = await SendPostRequestAsync<GalleryAlbumImageViewModel[], object>(EnviromentHelper.GetUri("esGallery/GetAlbumImages"),
            galleryAlbumId);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// id and userId travel together in one object, and the single album view model in Data is
    /// returned to the caller.
    /// </summary>
    public GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, int userId)
    {
        ApiResponse<GalleryAlbumViewModel> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GalleryAlbumViewModel, object>(EnviromentHelper.GetUri("esGallery/GetAlbumWithAvailablePeersById"),
                new {
                    id, userId
                }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    public async Task<GalleryAlbumViewModel> GetAlbumWithAvailablePeersByIdAsync(long id, int userId)
    {
        ApiResponse<GalleryAlbumViewModel> response = await SendPostRequestAsync<GalleryAlbumViewModel, object>(EnviromentHelper.GetUri("esGallery/GetAlbumWithAvailablePeersById"),
            new {
                id, userId
            });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// The whole GalleryAlbumViewModel is the payload, and the long in Data is handed back to the
    /// caller; AddAlbumAsync is the awaitable form of the same call.
    /// </summary>
    public long AddAlbum(GalleryAlbumViewModel newAlbum)
    {
        ApiResponse<long> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<long, object>(EnviromentHelper.GetUri("esGallery/AddAlbum"),
            newAlbum));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    public async Task<long> AddAlbumAsync(GalleryAlbumViewModel newAlbum)
    {
        ApiResponse<long> response = await SendPostRequestAsync<long, object>(EnviromentHelper.GetUri("esGallery/AddAlbum"),
            newAlbum);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Deletion reads no result, so the non-generic SendPostRequestAsync is used, its plain
    /// ApiResponse is kept, and only IsSuccess is checked.
    /// </summary>
    public void DeleteAlbum(long id, int userId)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/DeleteAlbum"),
            new {
                id, userId
            }));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    public async Task DeleteAlbumAsync(long id, int userId)
    {
        ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/DeleteAlbum"),
            new {
                id, userId
            });
        if (!response.IsSuccess) throw response.GetException();
    }

    // The portal's gallery controller passes the album's organization item as well.
    public void DeleteAlbum(long id, int userId, int itemId)
    {
        // Same endpoint as the two-argument overload; the only difference is the extra itemId
        // member in the payload object.
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/DeleteAlbum"),
            new {
                id, userId, itemId
            }));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    /// <summary>
    /// UpdateAlbumName and its async form send id, userId and newName under exactly those member
    /// names and read nothing back.
    /// </summary>
    public void UpdateAlbumName(long id, int userId, string newName)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateAlbumName"),
            new {
                id, userId, newName
            }));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    public async Task UpdateAlbumNameAsync(long id, int userId, string newName)
    {
        ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateAlbumName"),
            new {
                id, userId, newName
            });
        if (!response.IsSuccess) throw response.GetException();
    }
    
    /// <summary>
    /// This call passes a single generic argument and keeps the result as a plain ApiResponse, so
    /// unlike the calls with a result type, nothing is read from Data.
    /// </summary>
    public void UpdateAlbum(GalleryAlbumViewModel updateAlbum)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GalleryAlbumViewModel>(EnviromentHelper.GetUri("esGallery/UpdateAlbum"),
            updateAlbum));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    public async Task UpdateAlbumAsync(GalleryAlbumViewModel updateAlbum)
    {
        ApiResponse response = await SendPostRequestAsync<GalleryAlbumViewModel>(EnviromentHelper.GetUri("esGallery/UpdateAlbum"),
            updateAlbum);
        if (!response.IsSuccess) throw response.GetException();
    }
    
    /// <summary>
    /// dateOfCreation and tagInfo are sent in the same object as the file content.
    /// base64StringContent and tagInfo are declared nullable, and tagInfo defaults to null when
    /// omitted. The created image's view model is returned from Data.
    /// </summary>
    public GalleryAlbumImageViewModel AddImage(long albumId, int userId, string fileName, string? base64StringContent, DateTime dateOfCreation,
        string? tagInfo = null)
    {
        // The whole file content is carried inside this one payload as the string
        // base64StringContent, so the size of the request grows with the image.
        ApiResponse<GalleryAlbumImageViewModel> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GalleryAlbumImageViewModel, object>(EnviromentHelper.GetUri("esGallery/AddImage"),
            new {
                albumId, userId, fileName, base64StringContent, dateOfCreation, tagInfo
            }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    /// <summary>
    /// Awaitable form of AddImage with the same members and defaults, so both forms send identical
    /// payloads.
    /// </summary>
    public async Task<GalleryAlbumImageViewModel> AddImageAsync(long albumId, int userId, string fileName, string? base64StringContent, DateTime dateOfCreation,
        string? tagInfo = null)
    {
        ApiResponse<GalleryAlbumImageViewModel> response = await SendPostRequestAsync<GalleryAlbumImageViewModel, object>(EnviromentHelper.GetUri("esGallery/AddImage"),
            new {
                albumId, userId, fileName, base64StringContent, dateOfCreation, tagInfo
            });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// All ids go in one request as a single array next to userId, rather than one request per
    /// image.
    /// </summary>
    public void DeleteImages(long[] ids, int userId)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/DeleteImages"),
            new {
                ids, userId
            }));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    public async Task DeleteImagesAsync(long[] ids, int userId)
    {
        ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/DeleteImages"),
            new {
                ids, userId
            });
        if (!response.IsSuccess) throw response.GetException();
    }

    // The portal's gallery controller passes the images' organization item as well.
    public void DeleteImages(long[] ids, int userId, int itemId)
    {
        // Same endpoint as the two-argument DeleteImages, with itemId added to the payload.
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/DeleteImages"),
            new {
                ids, userId, itemId
            }));
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// UpdateImageTitle and UpdateImageDescription follow one pattern: id, userId and the new text,
    /// each sent under its parameter name, with no result read back.
    /// </summary>
    public void UpdateImageTitle(long id, int userId, string newTitle)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImageTitle"),
            new {
                id, userId, newTitle
            }));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    public async Task UpdateImageTitleAsync(long id, int userId, string newTitle)
    {
        ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImageTitle"),
            new {
                id, userId, newTitle
            });
        if (!response.IsSuccess) throw response.GetException();
    }
    
    public void UpdateImageDescription(long id, int userId, string newDescription)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImageDescription"),
            new {
                id, userId, newDescription
            }));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    public async Task UpdateImageDescriptionAsync(long id, int userId, string newDescription)
    {
        ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImageDescription"),
            new {
                id, userId, newDescription
            });
        if (!response.IsSuccess) throw response.GetException();
    }
    
    /// <summary>
    /// albumId is sent along with the image id, and isMainImage is passed through as given, whether
    /// true or false.
    /// </summary>
    public void UpdateImageIsMainFlag(long id, int userId, long albumId, bool isMainImage)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImageIsMainFlag"),
            new {
                id, userId, albumId, isMainImage
            }));
        if (!response.IsSuccess) throw response.GetException();
    }
    
    public async Task UpdateImageIsMainFlagAsync(long id, int userId, long albumId, bool isMainImage)
    {
        ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImageIsMainFlag"),
            new {
                id, userId, albumId, isMainImage
            });
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// The view model is nested under the member imagesTagsViewModel next to userId rather than
    /// sent as the whole payload, so the payload has two top-level members.
    /// </summary>
    public void UpdateImagesTags(int userId, ImagesTagsViewModel imagesTagsViewModel)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImagesTags"),
            new {
                userId, imagesTagsViewModel
            }));
        if (!response.IsSuccess) throw response.GetException();
    }

    public async Task UpdateImagesTagsAsync(int userId, ImagesTagsViewModel imagesTagsViewModel)
    {
        ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImagesTags"),
            new {
                userId, imagesTagsViewModel
            });
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// Read counterpart of UpdateImagesTags: it sends the same userId plus an imageIds array and
    /// returns one ImagesTagsViewModel from Data.
    /// </summary>
    public ImagesTagsViewModel GetImagesTags(int userId, long[] imageIds)
    {
        ApiResponse<ImagesTagsViewModel> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ImagesTagsViewModel, object>(EnviromentHelper.GetUri("esGallery/GetImagesTags"),
            new {
                userId, imageIds
            }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<ImagesTagsViewModel> GetImagesTagsAsync(int userId, long[] imageIds)
    {
        ApiResponse<ImagesTagsViewModel> response = await SendPostRequestAsync<ImagesTagsViewModel, object>(EnviromentHelper.GetUri("esGallery/GetImagesTags"),
            new {
                userId, imageIds
            });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// selectedTags is sent as an array of tag view models together with albumId and userId, and
    /// the TaggedImageViewModel array in Data is returned.
    /// </summary>
    public TaggedImageViewModel[] GetTagsImages(int userId, long albumId, ImageTagViewModel[] selectedTags)
    {
        ApiResponse<TaggedImageViewModel[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaggedImageViewModel[], object>(EnviromentHelper.GetUri("esGallery/GetTagsImages"),
            new {
                userId, albumId, selectedTags
            }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    
    public async Task<TaggedImageViewModel[]> GetTagsImagesAsync(int userId, long albumId, ImageTagViewModel[] selectedTags)
    {
        ApiResponse<TaggedImageViewModel[]> response = await SendPostRequestAsync<TaggedImageViewModel[], object>(EnviromentHelper.GetUri("esGallery/GetTagsImages"),
            new {
                userId, albumId, selectedTags
            });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Both id arrays and userId travel in one request under the names imagesIds, albumsIds and
    /// userId. The member here is imagesIds, while GetImagesTags sends imageIds, so renaming either
    /// parameter changes its payload.
    /// </summary>
    public void UpdateImagesAlbums(long[] imagesIds, long[] albumsIds, int userId)
    {
        ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImagesAlbums"),
            new {
                imagesIds, albumsIds, userId
            }));
        if (!response.IsSuccess) throw response.GetException();
    }

    public async Task UpdateImagesAlbumsAsync(long[] imagesIds, long[] albumsIds, int userId)
    {
        ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esGallery/UpdateImagesAlbums"),
            new {
                imagesIds, albumsIds, userId
            });
        if (!response.IsSuccess) throw response.GetException();
    }
    #endregion
    /// <summary>
    /// orgItemId is nullable and is sent as null when the caller passes none; the string in Data is
    /// returned as received.
    /// </summary>
    public string UploadEditorImage(int userId, int? orgItemId, string imageContent)
    {
        ApiResponse<string> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esGallery/UploadEditorImage"),
            new
            {
                userId,
                orgItemId,
                imageContent
            }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable form of UploadEditorImage with the same three named members, so both forms build
    /// identical payloads.
    /// </summary>
    public async Task<string> UploadEditorImageAsync(int userId, int? orgItemId, string imageContent)
    {
        ApiResponse<string> response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esGallery/UploadEditorImage"),
            new
            {
                userId,
                orgItemId,
                imageContent
            });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// externalPath is sent with userId under those names, and the PhotoContent from Data is
    /// returned directly to the caller.
    /// </summary>
    public PhotoContent DownloadPhoto(int userId, string externalPath)
    {
        ApiResponse<PhotoContent> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PhotoContent, object>(EnviromentHelper.GetUri("esGallery/DownloadPhoto"),
            new
            {
                userId,
                externalPath
            }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    public async Task<PhotoContent> DownloadPhotoAsync(int userId, string externalPath)
    {
        ApiResponse<PhotoContent> response = await SendPostRequestAsync<PhotoContent, object>(EnviromentHelper.GetUri("esGallery/DownloadPhoto"),
            new
            {
                userId,
                externalPath
            });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
}
