namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // DbVersions.cs holds only the Down() half of Migration4969; its Up() half and [Migration]
    // attribute are not in the tree. Abstract until that half is supplied, so the runner's scan
    // does not take it.
    public abstract partial class Migration4969
    {
    }
}
