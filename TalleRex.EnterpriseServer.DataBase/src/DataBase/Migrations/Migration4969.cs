namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // DbVersions.cs holds only the Down() half of Migration4969; its Up() half and [Migration]
    // attribute are in no file, so the class is abstract and the runner's scan does not take it.
    public abstract partial class Migration4969
    {
    }
}
