namespace TalleRex.EnterpriseServer {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver", Name = "esGallery")]
    public interface IesGalleryContract {
        
        [System.ServiceModel.OperationContract]
        TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumViewModel[] GetAlbumsByUserId(int userId, [System.Runtime.InteropServices.Optional] string tagType);
        
        [System.ServiceModel.OperationContract]
        TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumImageViewModel[] GetAlbumImages(long galleryAlbumId);
        
        [System.ServiceModel.OperationContract]
        TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumViewModel GetAlbumWithAvailablePeersById(long id, int userId);
        
        [System.ServiceModel.OperationContract]
        long AddAlbum(TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumViewModel newAlbum);
        
        [System.ServiceModel.OperationContract]
        void DeleteAlbum(long id, int userId, int itemId);
        
        [System.ServiceModel.OperationContract]
        void UpdateAlbumName(long id, int userId, string newName);
        
        [System.ServiceModel.OperationContract]
        void UpdateAlbum(TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumViewModel updateAlbum);
        
        [System.ServiceModel.OperationContract]
        TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.GalleryAlbumImageViewModel AddImage(long albumId, int userId, string fileName, string base64StringContent, System.DateTime dateOfCreation, int itemId, [System.Runtime.InteropServices.Optional] string tagInfo);
        
        [System.ServiceModel.OperationContract]
        void DeleteImages(long[] ids, int userId, int itemId);
        
        [System.ServiceModel.OperationContract]
        void UpdateImageTitle(long id, int userId, string newTitle);
        
        [System.ServiceModel.OperationContract]
        void UpdateImageDescription(long id, int userId, string newDescription);
        
        [System.ServiceModel.OperationContract]
        void UpdateImageIsMainFlag(long id, int userId, long albumId, bool isMainImage);
        
        [System.ServiceModel.OperationContract]
        void UpdateImagesTags(int userId, TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.ImagesTagsViewModel imagesTagsViewModel, int itemId);
        
        [System.ServiceModel.OperationContract]
        TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.ImagesTagsViewModel GetImagesTags(int userId, long[] imageIds);
        
        [System.ServiceModel.OperationContract]
        TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.TaggedImageViewModel[] GetTagsImages(int userId, long albumId, TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models.ImageTagViewModel[] selectedTags);
        
        [System.ServiceModel.OperationContract]
        void UpdateImagesAlbums(long[] imagesIds, long[] albumsIds, int userId, int itemId);
    }
}
