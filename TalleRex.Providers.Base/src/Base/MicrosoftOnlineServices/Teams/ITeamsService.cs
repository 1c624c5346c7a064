namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    /// <summary>
    /// The Teams part of the Microsoft 365 provider contract, a base of IMicrosoftOnlineServices; it
    /// declares no members.
    /// </summary>
    public interface ITeamsService
    {
    }
}
