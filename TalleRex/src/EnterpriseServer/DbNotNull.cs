/*
 * Singleton marker value that builders turn into IS NOT NULL tests.
 */
namespace TalleRex.EnterpriseServer
{
    public sealed class DBNotNull
    {
        DBNotNull() { }
        public static readonly DBNotNull Value = new DBNotNull();
    }
}
