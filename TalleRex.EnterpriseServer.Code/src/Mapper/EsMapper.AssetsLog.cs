using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// The helpers ProjectToAssetsLog (EsMapper.PeerRolesAndProjections.cs) names for its Comment and UserName. Both stay single
/// expressions over the log row, so Mapperly inlines them and the database computes them; they build the
/// same values as ToAssetsLog does in memory.
/// </summary>
public static partial class EsMapper
{
    // The log row's own comment, as ToAssetsLog keeps it.
    private static string GetUserAndComment(AssetsLogEntity source) => source.Comment;

    // "username / first last" with the names decrypted (the key must be open, see OpenCryptoKey); null
    // when the row has no user, so the caller can fill in a deleted author.
    private static string GetUserStringName(AssetsLogEntity source) => source.User == null
        ? null
        : source.User.Username + " / " + EnterpriseServerContext.CYNEDEXDecryptString(source.User.FirstName) + " " + EnterpriseServerContext.CYNEDEXDecryptString(source.User.LastName);
}
