/*
 * Builds one page of the Exchange mailboxes grid. It fetches a page of accounts and the total
 * count, then uses the cached package context to decide whether service levels and subscriber
 * numbers are shown. Each account becomes a six-cell row. The journaling, litigation, archiving,
 * mail flow and capacity icons are emitted as loading images tagged with data attributes naming a
 * method, account and item. Timing marks are collected throughout: each row keeps its own step
 * timings in the tooltip of its first cell item, and the page prepends constructor and query
 * timings to the first row's tooltip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.DataTableData.ExchangeMailboxHelpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Code.Attributes.ApplicationModel;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System.Diagnostics;

namespace TalleRex.Portal.Code.DataTableData
{
  public class ExchangeMailboxesDataTable : ExchangeDataTable
  {
    /// <summary>
    /// Taken after the base constructor has run, so its gap from _timeStart covers the service
    /// level fetch done there; both are read only to build the timing tooltip.
    /// </summary>
    protected DateTime _timeStart0;
    private readonly ExchangeHelper _helper;
    private string _loadingImage, _imageJournalingTooltip, _imageLitigationTooltip, _imageArchivingTooltip, _imageMailflowTooltip, _imageCapacityTooltip;

    public ExchangeMailboxesDataTable()
    {
      _timeStart0 = DateTime.Now;
      // GetExchangeAccountsPage reads Groups and Quotas from _cntx without a null check, and
      // GetServiceLevel filters levels by its quotas once it is set.
      _cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
      _helper = new ExchangeHelper();
    }

    /// <summary>
    /// Returns loaded html for the exchange accounts page.
    /// </summary>
    /// <param name="filter">Exchange Accounts Filter</param>
    /// <returns>PageDataTableModel</returns>
    public PageDataTableModel GetExchangeAccountsPage(ExchangeAccountsFilter filter)
    {
      var userId = PanelSecurity.SelectedUserId;

      var t0 = DateTime.Now;
      // The adjusted size is written back into the filter, and both the paged query and the paging
      // model read it through .Value.
      filter.PageSize = UserPageSize(filter.PageSize);
      var users = _helper.GetExchangeAccountsPaged
      (
        filter.ItemID,
        filter.AccountType,
        filter.FilterColumn,
        filter.Query,
        filter.PageSize.Value,
        filter.StartRowIndex,
        filter.SortColumnWay,
        false,
        filter.DdlLocation,
        true
      );

      var t1 = DateTime.Now;
      // The count is a separate query with the same item, account type, column and search text, so
      // TotalItems covers all matches rather than only this page.
      var totalUsersCount = _helper.GetExchangeAccountsPagedCount
      (
        filter.ItemID,
        filter.AccountType,
        filter.FilterColumn,
        filter.Query
      );

      var t2 = DateTime.Now;
      // Levels appear only when the package has a Service Levels group; subscriber numbers show by
      // default and are hidden only when the Exchange2007.IsConsumer quota exists with a value
      // other than 1.
      var showLevels = _cntx.Groups.ContainsKey("Service Levels");
      var showSubscribeNumber = true;

      if (_cntx.Quotas.ContainsKey("Exchange2007.IsConsumer"))
      {
        if (_cntx.Quotas["Exchange2007.IsConsumer"].QuotaAllocatedValue != 1)
        {
          showSubscribeNumber = false;
        }
      }

      var t3 = DateTime.Now;
      // ToList forces Map to run here for every account, so t4 - t3 measures the mapping of the
      // whole page.
      var mailboxesModels = users
        .Select(x => Map(x, filter, showLevels, showSubscribeNumber))
        .ToList();

      var t4 = DateTime.Now;
      var paging = new PageDataTabelPagingModel
      {
        TotalItems = totalUsersCount,
        Page = filter.Page,
        PageSize = filter.PageSize.Value
      };

      // Each step is null-conditional, so an empty page, or a first row without cells or items,
      // skips the timing tooltip.
      var firstRow = mailboxesModels.FirstOrDefault();
      var firstCtx = firstRow?.Cells.FirstOrDefault();
      var firstItem = firstCtx?.Items.FirstOrDefault();

      if (firstItem != null)
      {
        // The existing tooltip already holds the row's timings from Map, and these page-level
        // marks are put in front. Each line gives a clock time and, in parentheses, the
        // milliseconds since the previous mark; for example t1 - t0 is the paged account query.
        firstItem.Tooltip = $"{_timeStart:hh:mm:ss.fff}\n" +
                            $"serviceLevel: {_timeStart0:hh:mm:ss.fff}({(_timeStart0 - _timeStart).TotalMilliseconds})\n" +
                            $"packege: {t0:hh:mm:ss.fff}({(t0 - _timeStart0).TotalMilliseconds})\n" +
                            $"mailboxes: {t1:hh:mm:ss.fff}({(t1 - t0).TotalMilliseconds})\n" +
                            $"count: {t2:hh:mm:ss.fff}({(t2 - t1).TotalMilliseconds})\n" +
                            $"showLevels: {t3:hh:mm:ss.fff}({(t3 - t2).TotalMilliseconds})\n" +
                            $"Map: {t4:hh:mm:ss.fff}({(t4 - t3).TotalMilliseconds})\n" +
                            "Row details:\n" +
                            firstItem.Tooltip;
      }

      return new PageDataTableModel(paging, mailboxesModels);

    }

    /// <summary>
    /// Fetched on first read and cached per instance, so every row reuses one lookup. The tooltip
    /// properties below follow the same pattern, and an empty result is fetched again on the next
    /// read.
    /// </summary>
    private string LoadingImage
    {
      get
      {
        if (string.IsNullOrEmpty(_loadingImage))
        {
          _loadingImage = OrganizationUsersHelper.GetThemedImage("loading.gif");
        }
        return _loadingImage;
      }
    }

    private string ImageJournalingTooltip
    {
      get
      {
        if (string.IsNullOrEmpty(_imageJournalingTooltip))
        {
          _imageJournalingTooltip = OrganizationUsersHelper.GetLocalizedString("ImageJournaling.ToolTip");
        }

        return _imageJournalingTooltip;
      }
    }

    private string ImageLitigationTooltip
    {
      get
      {
        if (string.IsNullOrEmpty(_imageLitigationTooltip))
        {
          _imageLitigationTooltip = OrganizationUsersHelper.GetLocalizedString("ImageLitigation.ToolTip");
        }
        return _imageLitigationTooltip;
      }
    }

    private string ImageArchivingTooltip
    {
      get
      {
        if (string.IsNullOrEmpty(_imageArchivingTooltip))
        {
          _imageArchivingTooltip = OrganizationUsersHelper.GetLocalizedString("ImageArchiving.ToolTip");
        }
        return _imageArchivingTooltip;
      }
    }

    private string ImageMailflowTooltip
    {
      get
      {
        if (string.IsNullOrEmpty(_imageMailflowTooltip))
        {
          _imageMailflowTooltip = OrganizationUsersHelper.GetLocalizedString("ImageMailflow.ToolTip");
        }
        return _imageMailflowTooltip;
      }
    }

    private string ImageCapacityTooltip
    {
      get
      {
        if (string.IsNullOrEmpty(_imageCapacityTooltip))
        {
          _imageCapacityTooltip = OrganizationUsersHelper.GetLocalizedString("ImageCapacity.ToolTip");
        }
        return _imageCapacityTooltip;
      }
    }

    /// <summary>
    /// Produces cells in a fixed order: selection checkbox, state icons with name, user principal
    /// name link, email with optional level and subscriber number, mailbox plan, and detail icons.
    /// A timing note is appended to result after each step and ends up as the checkbox tooltip.
    /// </summary>
    private PageDataTableRowModel Map(ExchangeAccount user, ExchangeAccountsFilter filter, bool showLevels, bool showSubscribeNumber)
    {
      // Every later mark is measured from this single starting timestamp, so the logged values are
      // cumulative rather than per step.
      var stamp = Stopwatch.GetTimestamp();
      var result = $"Row start: {DateTime.Now:hh:mm:ss.fff} ({stamp});\n";

      var blank16 = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
      var row = new PageDataTableRowModel();

      var cell0 = new DataTableHelper().AddInput("SelectedUsersIds", user.AccountId.ToString(), x => { x.WithInputType("checkbox"); }).Build();
      result += $"checkbox: {GetMilliseconds(stamp)};\n";

      var firstBuilder = new DataTableHelper()
        .AddImage(OrganizationUsersHelper.GetStateImage(user.Locked, user.Disabled), x => { x.WithAlt(user.DisplayName); })
        .AddImage(OrganizationUsersHelper.GetAccountImage(user.AccountType, user.IsVIP), x => { x.WithAlt(user.DisplayName); });
      result += $"firstBuilder1: {GetMilliseconds(stamp)};\n";
      // A deleted mailbox pending archiving, or a mailbox being removed, shows its name as plain
      // text with a status line and gets no edit link; any other state links the name to the
      // mailbox edit page.
      if (user.MailboxDeleted && user.AccountStatus == ExchangeAccountStatus.PendingArchiving)
      {
        firstBuilder.AddText(user.DisplayName, x => { x.WithCssClass("text-break-word"); }, true).AddNewLine()
                    .AddText("Pending archiving...", x => { x.WithCssClass("text-break-word"); }, true);
      }
      else if (user.AccountStatus == ExchangeAccountStatus.MailboxRemovingInProgress)
      {
        firstBuilder
                    .AddText(user.DisplayName, x => { x.WithCssClass("text-break-word"); }, true).AddNewLine()
                    .AddText("Mailbox Removing in Progress...", x => { x.WithCssClass("text-break-word"); }, true);
      }
      else
      {
        firstBuilder.AddLink(OrganizationUsersHelper.GetMailboxEditUrl(user.AccountId, filter.Pid),
          x =>
          {
            x.WithText(user.DisplayName).WithCssClass("text-break-word");
          });
      }

      // In case an archive was requested, add a 
      // Mailbox Archiving in Progress note.
      if (user.AccountStatus == ExchangeAccountStatus.MailboxArchived)
      {
        // This check is separate from the branch above, so an archived mailbox gets the edit link
        // followed by this note.
        firstBuilder.AddNewLine()
                    .AddText("Mailbox Archiving in Progress...", x => { x.WithCssClass("text-break-word"); }, true);
      }
      result += $"firstBuilder: {GetMilliseconds(stamp)};\n";
     
      var cell1 = firstBuilder.Build();
      result += $"firstBuilder Build: {GetMilliseconds(stamp)};\n";

      var cell2 = new DataTableHelper().AddLink
      (
        OrganizationUsersHelper.GetOrganizationUserEditUrl(user.AccountId, filter.Pid),
        x => { x.WithText(user.UserPrincipalName).WithCssClass("email-break-word"); }
      ).Build();
      result += $"second: {GetMilliseconds(stamp)};\n";

      var thirdBuilder = new DataTableHelper()
        .AddText(user.PrimaryEmailAddress);
      result += $"PrimaryEmailAddress: {GetMilliseconds(stamp)};\n";
      // A LevelId of 0 skips the lookup; GetServiceLevel also blanks the name when the package
      // quota does not allow the level, and the next check catches that.
      if (user.LevelId !=0 && showLevels)
      {
        var serviceLevel = GetServiceLevel(user.LevelId);
        if (!string.IsNullOrEmpty(serviceLevel.LevelName))
        {
          // An empty color or white FFFFFF gives a transparent marker; otherwise the hex value is
          // prefixed, so FF0000 becomes #FF0000.
          var markerColor = string.IsNullOrEmpty(serviceLevel.Color) || serviceLevel.Color == "FFFFFF" ? "transparent" : "#" + serviceLevel.Color;
          thirdBuilder
            .AddParagraf(x => 
              x.WithChilds(ch =>
                ch
                 .AddIcon("fa fa-circle", markerColor)
                 .AddText(serviceLevel.LevelName, c => { c.WithTooltip(serviceLevel.LevelDescription); }))
            )
          ;
        }
      }
      result += $"serviceLevel: {GetMilliseconds(stamp)};\n";

      // Added only when the consumer quota check passed and the account has a non-empty number, as
      // its own paragraph in the same cell.
      if (showSubscribeNumber && !string.IsNullOrEmpty(user.SubscriberNumber))
      {
        thirdBuilder
          .AddParagraf(x => 
            x.WithChilds(ch => ch.AddText(user.SubscriberNumber))
          )
        ;
      }

      var cell3 = thirdBuilder.Build();
      result += $"thirdBuilder: {GetMilliseconds(stamp)};\n";

      var cell4 = new DataTableHelper().AddText(user.MailboxPlan);

      // Each icon starts as the loading image and carries method, accountid and itemid data
      // attributes for filling in later. The item id comes from the current request, not from the
      // filter.
      var fourthBulder = new DataTableHelper()
        .AddAsyncImage(LoadingImage, x =>
        {
          x.WithData("method", "Journaling").WithData("accountid", user.AccountId.ToString()).WithData("itemid", PanelRequest.ItemID.ToString())
           .HideEmptySet(true, "journaling").WithTooltip(ImageJournalingTooltip).WithCssClass("small-image");
        }, false)
        .AddAsyncImage(LoadingImage, x =>
        {
          x.WithData("method", "Litigation").WithData("accountid", user.AccountId.ToString()).WithData("itemid", PanelRequest.ItemID.ToString())
           .HideEmptySet(true, "journaling").WithTooltip(ImageLitigationTooltip).WithCssClass("small-image");
        }, false)
        .AddAsyncImage(LoadingImage, x =>
        {
          x.WithData("method", "Archiving").WithData("accountid", user.AccountId.ToString()).WithData("itemid", PanelRequest.ItemID.ToString())
           .HideEmptySet(true, "archiving").WithTooltip(ImageArchivingTooltip).WithCssClass("small-image");
        }, false)
        .AddAsyncImage(LoadingImage, x =>
        {
          x.WithData("method", "Mailflow").WithData("accountid", user.AccountId.ToString()).WithData("itemid", PanelRequest.ItemID.ToString())
           .HideEmptySet(true, "mailflow").WithTooltip(ImageMailflowTooltip).WithCssClass("small-image");
        }, false)
        .AddAsyncImage(LoadingImage, x =>
        {
          x.WithData("method", "Capacity").WithData("accountid", user.AccountId.ToString()).WithData("itemid", PanelRequest.ItemID.ToString())
           .HideEmptySet(true, "capacity").WithTooltip(ImageCapacityTooltip).WithCssClass("small-image");
        }, false);
      result += $"fourthBulder: {GetMilliseconds(stamp)};\n";
      // Each icon slot below adds exactly one item in every branch, either the real image or
      // blank16, so every row has the same number of icons in this cell.
      if (user.OrganizationLocationId > 0)
      {
        fourthBulder
          .AddImage
          (
            OrganizationUsersHelper.GetLocationImage(user.OrganizationLocationId),
            x => { x.HideEmptySet(true, "location").WithTooltip(OrganizationUsersHelper.GetLocationTooltip(user.OrganizationLocationId)).WithCssClass("small-image"); }
          );
      }
      else
      {
        fourthBulder.AddImage(blank16, x => { x.HideEmptySet(true, "location").WithCssClass("small-image"); });
      }


      if (user.Security)
      {
        // The security icon is a row command that posts SecurityClick with the primary email
        // address as its argument.
        fourthBulder.AddRowCommand("SecurityClick", user.PrimaryEmailAddress,
          x =>
          {
            x.WithImage(OrganizationUsersHelper.GetAccountSecurityImage(user.Security), img => { img.HideEmptySet(true, "primary-email"); })
             .WithCssClass("small-image");
          });
      }
      else
      {
        fourthBulder.AddImage(blank16, x => { x.HideEmptySet(true, "primary-email").WithCssClass("small-image"); });
      }

      if (user.DailyJournalEmailEnabled)
      {
        fourthBulder.AddImage(OrganizationUsersHelper.GetDailyJournalEmailImage(),
          x =>
          {
            x.HideEmptySet(true, "daily-journal-email").WithTooltip("Email Protection Report Enabled").WithCssClass("small-image");
          });
      }
      else
      {
        fourthBulder.AddImage(blank16, x => { x.HideEmptySet(true, "email-security-daily-journal").WithCssClass("small-image"); });
      }



      // Unless there's a litigation hold in place
      // or the mailbox is already deleted, or is pending
      // archiving or deletion, show an image that will
      // offer a delete option.

      if (!user.AllowLitigationHold
        && !user.MailboxDeleted
        && user.AccountStatus != ExchangeAccountStatus.MailboxRemovingInProgress
        && user.AccountStatus != ExchangeAccountStatus.MailboxArchived)
      {
        // The DeleteItem command carries the account id, as a string, as its argument.
        fourthBulder.AddRowCommand("DeleteItem", user.AccountId.ToString(),
          x =>
          {
            x.WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"), img => { img.HideEmptySet(true, "delete"); })
             .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip")).WithCssClass("small-image");
          });

      }
      else
      {
        fourthBulder.AddImage(blank16, x =>
        {
          x.HideEmptySet(true, "delete").WithCssClass("small-image");
        });
      }
      result += $"imageLinks: {GetMilliseconds(stamp)};\n";

      row.Cells = new List<PageDataTableCellModel>
      {
        cell0,
        cell1,
        cell2,
        cell3,
        cell4.Build(),
        fourthBulder.Build()
      };
      result += $"row.Cells: {GetMilliseconds(stamp)};\n";

      // Items[0] of the first cell is the checkbox input, so the row's timing notes become its
      // tooltip; for the first row, GetExchangeAccountsPage later prepends the page timings.
      row.Cells[0].Items[0].Tooltip = result;


      return row;
    }

    private string GetMilliseconds(long stamp)
    {
      // Divides the elapsed Stopwatch ticks by 10000 and rounds to three decimals, so 25000
      // elapsed ticks give 2.5.
      return Math.Round((Stopwatch.GetTimestamp() - stamp) / 10000d,3).ToString();
    }
  }
}
