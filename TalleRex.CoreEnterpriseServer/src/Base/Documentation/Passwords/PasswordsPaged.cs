/*
 * One page of passwords in Items, with a Count kept alongside.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Passwords
{
    public class PasswordsPaged
    {
        public Password[] Items { get; set; }

        public int Count { get; set; }

    }
}
