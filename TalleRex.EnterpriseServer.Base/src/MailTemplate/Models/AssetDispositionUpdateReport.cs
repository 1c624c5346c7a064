/*
 * Mail template model holding only a list of uncollected assets, looped under the same name as the
 * property. The list is null until assigned.
 */
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.Templates.Attributes;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class AssetDispositionUpdateReport : StatementModel
{
    [ForeachStatement(Variable = "UncollectedAssets")]
    public List<AssetReportModel> UncollectedAssets { get; set; }
}
