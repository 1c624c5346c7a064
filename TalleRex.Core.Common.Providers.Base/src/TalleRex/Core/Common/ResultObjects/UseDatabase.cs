/*
 * Picks a database kind; None, value zero, is the default.
 */
namespace TalleRex.Core.Common.ResultObjects
{
    public enum UseDatabase
    {
        None,
        Sql,
        MySql
    }
}
