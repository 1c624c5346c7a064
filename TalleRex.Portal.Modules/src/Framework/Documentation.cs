namespace TalleRex.Portal.Documentation
{
    /// <summary>
    /// The documentation screens' control keys that a page opens through EditUrl (NotesNew: the "new note" screen).
    /// </summary>
    public enum DocumentationPageTypes
    {
        NoteNew
    }

    /// <summary>
    /// The permission names of a documentation area's peer role whose access PeerRoleHelper.GetRoleAccess reads.
    /// </summary>
    public enum ViewAccessPermissions
    {
        linked_item_log
    }
}
