namespace TalleRex.Portal.Documentation.PhotoGallery
{
    public partial class PhotoGalleryView
    {
        protected global::TalleRex.Portal.UserControls.PageTitleControl notesPageTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.Documentation.Notes.DocumentationTabs tabs;
        protected global::TalleRex.Portal.Documentation.PhotoGallery.PhotoGallery phtGallery;
    }
}
