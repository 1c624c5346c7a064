/*
 * Builds an Excel skills matrix for the given userId's skillset definitions and certifications,
 * returning the workbook bytes or an empty array when there is nothing to report. Definitions,
 * certifications and both kinds of assignments are loaded in one database context. A header row is
 * then built, and each certification header is coloured by whether enough users hold that
 * certification. Each assigned user identifier is resolved to a ConnectWise member, kept only if
 * that member's email belongs to an active peer of the effective user, and turned into a row of
 * skill levels and certification marks. The rows and the column widths gathered from all of them
 * go to the exchange server controller, which produces the final report.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Common;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Drawing;	// Note: After .Net Core 5 "System.Drawing.Common" is not supported in Windows services nor on other operating system than Windows. Please see: https://learn.microsoft.com/en-us/dotnet/core/compatibility/core-libraries/6.0/drawing-unsupported
using System.Globalization;
using System.Xml.Linq;
using DocumentFormat.OpenXml;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions
{
    /// <summary>
    /// SkillsetDefinitionsController.
    /// </summary>
    public partial class SkillsetDefinitionsController : ISkillsetDefinitionsController
    {

        /// <summary>
        /// Generates the skills matrix report.
        /// </summary>
        /// <returns>
        /// The report data.
        /// </returns>
        public async Task<byte[]> GenerateSkillsMatrixReport(int userId)
        {
            // This stays empty when the user has neither skillset definitions nor certifications,
            // or when nobody has any assignment, and is then returned as is.
            byte[] response = Array.Empty<byte>();

            // Get the data and work on it in a local variable.

            using (var db = _dbContextFactory.Create())
            {
                // Both lists are sorted by name, and that order fixes the order of the skill and
                // certification columns in every row.
                var skillsetDefinitions = await db.SkillsetDefinitions
                    .Where(x => x.UserID == userId)
                    .OrderBy(x => x.Name)
                    .Select(x => new { x.SkillsetDefinitionId, x.Name })
                    .ToListAsync();

                var certifications = await db.SkillCertifications
                    .Where(x => x.UserID == userId)
                    .OrderBy(x => x.Name)
                    .Select(x => new { x.CertificationId, x.Name, x.Code, x.MinimumQuantity })
                    .ToListAsync();

                if (skillsetDefinitions.Any() || certifications.Any())
                {
                    // This gives one entry per user identifier, each holding that user's skill
                    // assignments as definition ID, level and certification ID. An identifier with
                    // only certification assignments has no entry here.
                    var userSkillAssignments = await db.UserSkillAssignments
                        .Include(x => x.SkillsetDefinition)
                        .Where(x => x.UserID == userId)
                        .AsNoTracking()
                        .GroupBy(x => x.UserIdentifier)
                        .Select(g => new
                        {
                            UserIdentifier = g.Key,
                            SkillAssignments = g.Select(s => new
                            {
                                s.SkillsetDefinitionId,
                                s.Level,
                                s.CertificationId
                            })
                            .ToList()
                        })
                        .ToListAsync();

                    var userCertificationAssignments = await db.UserSkillCertificationAssignments
                            .Where(x => x.UserID == userId)
                            .AsNoTracking()
                            .Select(x => new { x.UserIdentifier, x.CertificationId })
                            .ToListAsync();

                    // Without any assignment there would be no rows, so no workbook is generated
                    // at all.
                    if (!userSkillAssignments.Any() && !userCertificationAssignments.Any())
                    {
                        return response;
                    }

                    // Data lookup.

                    var userIds = userSkillAssignments
                        .Select(x => x.UserIdentifier)
                        .Union(userCertificationAssignments.Select(x => x.UserIdentifier))
                        .Distinct()
                        .OrderBy(x => x)
                        .ToList();

                    // Headers.

                    var graphics = _exchangeServerController.GetSimpleGraphics();
                    var simpleFont = _exchangeServerController.GetSimpleFont();
                    var headerColumns = new List<string> { "Email", "First Name", "Last Name" };
                    // Columns run Email, First Name, Last Name, then one column per skillset
                    // definition, then one per certification. Certification columns therefore
                    // start at index 3 plus the skillset count.
                    headerColumns.AddRange(skillsetDefinitions.Select(s => RemoveInvalidXmlChars(s.Name)));

                    // A certification with Name "Cert" and Code "AB" becomes the header "Cert
                    // (AB)", while a blank or whitespace code leaves just the name.
                    foreach (var cert in certifications)
                    {
                        // By default in this controller, all certification headers have the code in parentheses, if applicable.
                        var certText = string.IsNullOrWhiteSpace(cert.Code) ? RemoveInvalidXmlChars(cert.Name) : RemoveInvalidXmlChars(cert.Name + " (" + cert.Code + ")");
                        headerColumns.Add(certText);
                    }

                    // This is the row index passed to each row builder. The header takes 1 and
                    // each data row actually built takes the next number, so skipped users leave
                    // no gaps.
                    uint cellIndex = 1;
                    var excelHeaderRow = _exchangeServerController.SingleRow(graphics, simpleFont, out List<double> colWidthList, cellIndex++, headerColumns.ToArray());

                    // Styles.

                    var styleIndexes = new List<UInt32Value>();

                    // This builds one style per certification, in the same order as the
                    // certification columns. With a positive MinimumQuantity the style is red when
                    // fewer assignment records name that certification: minimum 3 with 2 records
                    // gives red, while 3 gives green. A null, zero or negative minimum gives
                    // green. The count covers all loaded certification assignments, including
                    // users whose rows are filtered out later.
                    foreach (var cert in certifications)
                    {
                        var ucaCount = userCertificationAssignments.Count(x => x.CertificationId == cert.CertificationId);
                        UInt32Value styleIndex;

                        if (cert.MinimumQuantity != null)
                        {
                            if (cert.MinimumQuantity > 0)
                            {
                                styleIndex = ucaCount >= cert.MinimumQuantity ? OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL_WITH_GREEN_BACKGROUND : OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL_WITH_RED_BACKGROUND;
                                styleIndexes.Add(styleIndex);
                            }
                            else
                            {
                                // Default.
                                styleIndexes.Add(OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL_WITH_GREEN_BACKGROUND);
                            }
                        }
                        else
                        {
                            // Default.
                            styleIndexes.Add(OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL_WITH_GREEN_BACKGROUND);
                        }
                    }

                    // Every header cell first gets the bold bordered style, and the certification
                    // cells are then overwritten with their green or red style.
                    foreach (var cell in excelHeaderRow.Elements<Cell>().ToArray())
                    {
                        cell.StyleIndex = OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL;
                    }

                    // With two skillset definitions, the first certification header is cell index
                    // 5, and certification i sits at index 5 + i.
                    var firstCertHeaderCellIndex = 3 + skillsetDefinitions.Count;

                    for (var i = 0; i < styleIndexes.Count; i++)
                    {
                        var currentHeaderCellIndex = firstCertHeaderCellIndex + i;

                        // This bound check skips any style whose cell index falls past the cells
                        // the row actually holds.
                        if (currentHeaderCellIndex < excelHeaderRow.Elements<Cell>().Count())
                        {
                            var cell = excelHeaderRow.Elements<Cell>().ToArray()[currentHeaderCellIndex];
                            cell.StyleIndex = styleIndexes[i];
                        }
                    }

                    // Content.

                    // Get role.

                    var userId2 = _securityContext.User.EffectiveUserId;

                    // An effective user ID below 1 falls back to the report's own userId.
                    if (userId2 < 1)
                    {
                        userId2 = userId;
                    }

                    // These are the emails of active peers, lowercased with the invariant culture
                    // so the membership test below ignores case. Null or empty emails are dropped.
                    var emails = _userController.GetUserPeers(userId2)
                        .Where(p => p.StatusId == (int)BusinessLogicUserStatus.Active)
                        .ToList()
                        .Select(p => p.Email?.ToLower(CultureInfo.InvariantCulture))
                        .Where(e => !string.IsNullOrEmpty(e))
                        .ToHashSet();

                    var rows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();

                    // The identifiers are the union of those from skill and certification
                    // assignments, sorted ascending, so rows appear in identifier order.
                    foreach (var userIdentifier in userIds)
                    {
                        // A row is written only when a member is found whose email is non-null
                        // and, lowercased, is in the peer set. A null member passes the next check
                        // but is stopped by the email test further down.
                        var member = _connectWiseController.GetSystemMemberByIdentifier(userIdentifier);

                        // Validate that the user's email is listed as an approved email address for the tenant manager.

                        if (member == null || emails.Contains(member.Email?.ToLower(CultureInfo.InvariantCulture)))
                        {
                            // This may be null when the user only has certification assignments,
                            // which leaves every skill cell blank.
                            var dbUba = userSkillAssignments
                                .FirstOrDefault(u => u.UserIdentifier == userIdentifier); // Empty skill assignments for a user are possible.

                            var ucaList = userCertificationAssignments
                                .Where(u => u.UserIdentifier == userIdentifier)
                                .Select(u => u.CertificationId)
                                .ToList();

                            if (member != null && member.Email != null)
                            {
                                var cellValues = new List<string>
                            {
                                RemoveInvalidXmlChars(member.Email),
                                member.FirstName,
                                member.LastName
                            };

                                foreach (var skillset in skillsetDefinitions)
                                {
                                    // The first assignment for this definition supplies the level,
                                    // and having no assignment gives an empty cell.
                                    var dbUaDetail = dbUba?.SkillAssignments.FirstOrDefault(s => s.SkillsetDefinitionId == skillset.SkillsetDefinitionId);
                                    var skillLevel = dbUaDetail != null ? GetSkillLevelText((SkillLevel)dbUaDetail.Level) : string.Empty;
                                    cellValues.Add(skillLevel);
                                }

                                foreach (var cert in certifications)
                                {
                                    // The cell gets "X" when the user holds the certification and
                                    // stays empty otherwise.
                                    var existed = ucaList.Contains(cert.CertificationId);
                                    cellValues.Add(existed ? "X" : string.Empty);
                                }

                                // cellIndex advances only here, after the user has passed both
                                // checks.
                                var excelRow = _exchangeServerController.SingleRowMultiLineCellValues(graphics, simpleFont, out List<double> colWidthList2, cellIndex++, cellValues.ToArray());
                                var cellsCollection = excelRow.Elements<Cell>().ToArray();
                                var firstCertCellIndex = 3 + skillsetDefinitions.Count;

                                // Each certification cell gets the same green or red style as its
                                // header, so the whole column is coloured from top to bottom.
                                for (var i = 0; i < styleIndexes.Count; i++)
                                    {
                                        var currentContentCellIndex = firstCertCellIndex + i;

                                        if (currentContentCellIndex < cellsCollection.Length)
                                        {
                                            var cell = cellsCollection[currentContentCellIndex];
                                            cell.StyleIndex = styleIndexes[i];
                                        }
                                    }

                                // This folds the row's measured column widths into the header's
                                // list, which is the one passed to the report generator.
                                _exchangeServerController.MergeColumnInfo(colWidthList, colWidthList2);

                                rows.Add(excelRow);
                            }
                        }
                    }

                    // This still runs when every user was filtered out, and then the report holds
                    // only the header row.
                    response = _exchangeServerController.GenerateExcelReportGeneral("Skills Matrix", excelHeaderRow, rows.ToArray(), colWidthList);
                }
            }

            return response;
        }
    }
}
