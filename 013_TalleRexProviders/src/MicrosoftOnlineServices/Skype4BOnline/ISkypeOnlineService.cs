namespace TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline
{
    /// <summary>
    /// The Skype for Business Online part of the Microsoft 365 provider contract. The first commit
    /// names it as a base of IMicrosoftOnlineServices but declares none of its members.
    /// </summary>
    public interface ISkypeOnlineService
    {
    }
}
