/*
 * JWT settings with defaults: fixed issuer and audience strings, 360 minute access tokens, 60 day
 * refresh tokens and Enabled set to true.
 */
namespace TalleRex.EnterpriseServer.Base.Auth;

public class JwtOptions
{
    public string SecretKey { get; set; }
    public string Issuer { get; set; } = "TalleRex.EnterpriseServer";
    public string Audience { get; set; } = "TalleRex.Clients";
    public int AccessTokenExpirationMinutes { get; set; } = 360;
    public int RefreshTokenExpirationDays { get; set; } = 60;
    public bool Enabled { get; set; } = true;
}
