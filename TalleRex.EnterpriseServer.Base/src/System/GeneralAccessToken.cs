using System;

namespace TalleRex.EnterpriseServer.Base.System;

/// <summary>
/// A one-off access token (table GeneralAccessTokens): its guid, kind, expiry and the data it
/// carries for the action it grants.
/// </summary>
public class GeneralAccessToken
{
    public int ID { get; set; }

    public Guid AccessTokenGuid { get; set; }

    public GeneralAccessTokenTypeEnum TokenType { get; set; }

    public DateTime ExpirationDate { get; set; }

    public string TokenData { get; set; }
}
