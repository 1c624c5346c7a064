namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Migration versions of the .NET Core server release (Migration3130, 3131, 3133, 3134).
    /// </summary>
    public enum ReleaseDbVersion : long
    {
        Release3130 = 3130,
        Release3131 = 3131,
        Release3133 = 3133,
        Release3134 = 3134
    }
}
