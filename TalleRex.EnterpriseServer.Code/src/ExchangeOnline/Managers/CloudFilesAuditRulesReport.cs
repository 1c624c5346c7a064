/*
 * Describes one row of an audit-rules report as plain string properties, where each DisplayName
 * attribute supplies the column header in place of the property name.
 */
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;

/// <summary>
/// Has no constructor or validation, so any property stays null until assigned; audit flags and
/// rights are held as text rather than enum values.
/// </summary>
public class CloudFilesAuditRulesReport
{
    [global::System.ComponentModel.DisplayName("Organization Name")]
    public string OrganizationName { get; set; }

    [global::System.ComponentModel.DisplayName("Path")]
    public string UncPath { get; set; }

    [global::System.ComponentModel.DisplayName("Principal")]
    public string Sid { get; set; }

    [global::System.ComponentModel.DisplayName("Type")]
    public string AuditFlag { get; set; }

    [global::System.ComponentModel.DisplayName("Access")]
    public string FileSystemRight { get; set; }

    [global::System.ComponentModel.DisplayName("Applies To")]
    public string ApplyTo { get; set; }
}
