/*
 * The password rules that GetPolicy produces. A fresh instance leaves every numeric limit null and
 * the user-name check off.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class UserPasswordPolicy
    {
        public int? MinLength { get; set; }
        public int? MaxLength { get; set; }
        public int? MinNumbers { get; set; }
        public int? MinUpperCase { get; set; }
        public int? MinSymbols { get; set; }
        public bool NotEqualToUserName { get; set; }
        public int? BreachTolerance { get; set; }
    }
}
