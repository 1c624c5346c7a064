/*
 * Builds one page of the organization users grid: it reads the status filter, fetches users and a
 * total count through OrganizationsHelper, and turns each user into a row of cells.
 * GetOrganizationUsersPage picks the query mode from the filter's UserStatus string. For
 * service-level and RDS-only views it also narrows and pages the user list in memory. Before
 * mapping any row it stores the Office 365 settings username, which Map compares against each user
 * to find the tenant admin account. Map then fills fixed icon slots so that every row carries the
 * same set of hide keys.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.HostedSolution;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.Portal.Code.DataTableData
{
	/// <summary>
	/// Grid source for organization users; the package context is loaded once in the constructor
	/// and read by Map for each row.
	/// </summary>
	public class OrganizationUsersDataTable : ExchangeDataTable
	{
		/// <summary>
		/// Supplies the password-reset and Office 365 icons and tooltips used in the features cell.
		/// </summary>
		private readonly IconsHelper _iconsHelper;
		private readonly OrganizationsHelper _helper;
		/// <summary>
		/// Set by GetOrganizationUsersPage before any row is mapped; Map treats a user whose
		/// principal name matches this value, ignoring case, as the admin account. It becomes an
		/// empty string when the organization has no Office 365 settings.
		/// </summary>
		private string _o356SettingsUsername;

		public OrganizationUsersDataTable()
		{
			_helper = new OrganizationsHelper();
			// The cached package context for the current package; Map reads its Groups and Quotas
			// to decide whether service levels and subscriber numbers are shown.
			_cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

			_iconsHelper = new IconsHelper(new OrganizationUsers());
		}

		/// <summary>
		/// Expects a non-null UserStatus, because it goes straight into Regex.IsMatch and IndexOf.
		/// The grid reports filter.Page and filter.PageSize, while TotalItems comes either from the
		/// count query or from the filtered array.
		/// </summary>
		public PageDataTableModel GetOrganizationUsersPage(OrganizationUsersFilter filter)
		{
			// Normalizes the requested page size before it is copied into pageSize and used again
			// when building the paging model.
			filter.PageSize = UserPageSize(filter.PageSize);

			int userStatus         = 0;
			string licenseSkuPartNumber = "";
			int         serviceLevelId     = 0;

			int    pageSize      = filter.PageSize.Value;
			int    startRowIndex = filter.StartRowIndex;

			// A status such as "SL-3" selects service level 3. The helper cannot filter by level,
			// so this branch asks for every user with status 707, starting at row 0, and pages the
			// result later in memory.
			if( Regex.IsMatch( filter.UserStatus, @"^SL-(?<serviceLevelId>\d+)$" ) )
			{
				userStatus = 707;   // All Users
				serviceLevelId = int.Parse( Regex.Match( filter.UserStatus, @"^SL-(?<serviceLevelId>\d+)$" ).Groups[ "serviceLevelId" ].Value );
				pageSize = int.MaxValue;
				startRowIndex = 0;
			}
			else if( !int.TryParse( filter.UserStatus, out userStatus ) )
			{
				if( filter.UserStatus.IndexOf( "userLicense:" ) == 0 )
				{
					userStatus         = 11;
					// Strips the 12-character "userLicense:" prefix, so
					// "userLicense:ENTERPRISEPACK" queries status 11 with the SKU
					// "ENTERPRISEPACK".
					licenseSkuPartNumber = filter.UserStatus.Remove( 0, 12 );
				}
			}

			var orgSettings = ES.Services.Organizations.GetOrganizationO365Settings( filter.ItemID );
			// A missing settings object gives an empty username, which Map compares against each
			// principal name.
			_o356SettingsUsername = orgSettings?.Username ?? "";

			var selectedUserId = PanelSecurity.SelectedUserId;
			var users          = _helper.GetOrganizationUsersPaged( filter.ItemID, filter.FilterColumn, filter.Query, pageSize, startRowIndex, filter.SortColumnWay, filter.OrganizationLocationId, userStatus, filter.SelectedUsersIds, licenseSkuPartNumber );
			// The count query takes no page bounds or SKU. The two branches below replace it with
			// the size of the in-memory filtered set.
			int count          = _helper.GetOrganizationUsersPagedCount( filter.ItemID, filter.FilterColumn, filter.Query, filter.OrganizationLocationId, userStatus );

			if( userStatus == 707 )
			{
				// Worked example: 200 users come back, 50 of them on the chosen level, with
				// StartRowIndex 20 and PageSize 10. The count becomes 50 and the grid gets users
				// 21 to 30 of that set.
				users = users.Where( user => user.LevelId == serviceLevelId ).ToArray();
				count = users.Length;
				users = users.Skip( filter.StartRowIndex ).Take( filter.PageSize.Value ).ToArray();
			}
			else if( userStatus == 9 )
			{
				// Status 9 keeps users that have RDS but are not Office 365 accounts, then
				// recounts and pages them the same way as the service-level branch.
				users = users.Where( user => user.IsRDSUser && !user.IsO365Account ).ToArray();
				count = users.Length;
				users = users.Skip( filter.StartRowIndex ).Take( filter.PageSize.Value ).ToArray();
			}


			var rows = users.Select( x => Map( x, filter ) ).ToList();

			return new PageDataTableModel( new PageDataTabelPagingModel
			    {
			        TotalItems = count,
			        Page       = filter.Page,
			        PageSize   = filter.PageSize.Value
			    }, rows );
		}

		/// <summary>
		/// Produces five cells in this fixed order: select, state/name, principal name, email with
		/// extras, and features. Users that are still being created get plain text and blank slots
		/// instead of links and commands.
		/// </summary>
		private PageDataTableRowModel Map( OrganizationUser user, OrganizationUsersFilter filter )
		{
			var blankSelectImage = OrganizationUsersHelper.GetThemedImage( "Exchange/blank16.gif" );
			var row              = new PageDataTableRowModel();


			var isAdminAADUser = user.UserPrincipalName.Equals( _o356SettingsUsername, StringComparison.OrdinalIgnoreCase );

			// The admin account gets a blank image instead of a checkbox, so it cannot be
			// selected. Other users are pre-checked when their AccountId string is in
			// SelectedUsersIds.
			PageDataTableCellModel inputCell = isAdminAADUser ? new DataTableHelper().AddImage( blankSelectImage ).Build() : new DataTableHelper().AddInput( "SelectedUsersIds", user.AccountId.ToString(), x => x.WithInputType( "checkbox" ).IsChecked( filter.SelectedUsersIds != null && filter.SelectedUsersIds.Contains( user.AccountId.ToString() ) ) ).Build();

			var stateCell = new DataTableHelper().AddImage( OrganizationUsersHelper.GetStateImage( user.Locked, user.Disabled ), x => x.WithAlt( user.DisplayName ).WithCssClass( "small-image" ) );

			// A user still being created gets the account image without an edit link.
			if( user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				stateCell.AddLink( OrganizationUsersHelper.GetUserEditUrl( user.AccountId, filter.Pid ), x => x.WithImage( OrganizationUsersHelper.GetAccountImage( user.AccountType, user.IsVIP, user.Locations ) ).WithCssClass( "small-image" ) );
			}
			else
			{
				stateCell.AddImage( OrganizationUsersHelper.GetAccountImage( user.AccountType, user.IsVIP, user.Locations ), x => x.WithCssClass( "small-image" ) );
			}

			// A deleted mailbox that is still pending shows the name plus an archiving notice in
			// place of the edit link. CreatingUser shows a creation notice, and every other status
			// links the name to the edit page.
			if( user.MailboxDeleted && user.AccountStatus == ExchangeAccountStatus.Pending )
			{
				stateCell.AddText( user.DisplayName, a => a.WithCssClass( "text-break-word" ), true )
				         .AddNewLine()
				         .AddText( "Pending archiving...", a => a.WithCssClass( "text-break-word" ), true );
			}
			else if( user.AccountStatus == ExchangeAccountStatus.CreatingUser )
			{
				stateCell.AddText( user.DisplayName, a => a.WithCssClass( "text-break-word" ), true )
				         .AddNewLine()
				         .AddText( "User Creation in Progress...", a => a.WithCssClass( "text-break-word" ), true );
			}
			else
			{
				stateCell.AddLink( OrganizationUsersHelper.GetUserEditUrl( user.AccountId, filter.Pid ), x => x.WithText( user.DisplayName ).WithCssClass( "text-break-word" ) );
			}

			if( user.AccountStatus == ExchangeAccountStatus.ArchivingInProgress )
			{
				stateCell.AddText( "Mailbox Archiving in Progress...", a => a.WithCssClass( "text-break-word" ), true );
			}

			var principalName = new DataTableHelper();
			principalName.AddText( user.UserPrincipalName, toolTip: true );

			var primaryEmail = new DataTableHelper().AddText( user.PrimaryEmailAddress, toolTip: true );
			var serviceLevelIsPresent = _cntx.Groups.ContainsKey( "Service Levels" );
			// The service-level marker appears only when the package has the "Service Levels"
			// group, the user has a non-zero level, and that level has a name.
			if( user.LevelId != 0 && serviceLevelIsPresent )
			{
				var serviceLevel = GetServiceLevel( user.LevelId );
				if( !string.IsNullOrEmpty( serviceLevel.LevelName ) )
				{
					// An empty or pure white "FFFFFF" color gives a transparent dot; "FF0000"
					// becomes "#FF0000".
					var markerColor = string.IsNullOrEmpty( serviceLevel.Color ) || serviceLevel.Color == "FFFFFF" ? "transparent" : "#" + serviceLevel.Color;

					primaryEmail.AddParagraf( x => x.WithChilds( ch => ch.AddIcon( "fa fa-circle", markerColor ).AddText( serviceLevel.LevelName, c => c.WithTooltip( serviceLevel.LevelDescription ), true ) ) );
				}
			}

			if( !string.IsNullOrEmpty( user.SubscriberNumber ) )
			{
				var showSubscriberNumber = true;
				// The subscriber number is hidden only when the Exchange2007.IsConsumer quota
				// exists and its allocated value is not 1. If the quota is missing, the number is
				// shown.
				if( _cntx.Quotas.ContainsKey( "Exchange2007.IsConsumer" ) && _cntx.Quotas[ "Exchange2007.IsConsumer" ].QuotaAllocatedValue != 1 )
				{
					showSubscriberNumber = false;
				}

				if( showSubscriberNumber )
				{
					primaryEmail.AddParagraf( x => x.WithChilds( ch => ch.AddText( user.SubscriberNumber, toolTip: true ) ) );
				}
			}

			//Features
			var features = new DataTableHelper();

			// Every feature slot below adds either its icon or the blank image under the same
			// HideEmptySet key. This keeps one entry per key in every row, whatever the user has.
			if( user.IsPendingPassword && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				features.AddImage( _iconsHelper.GetPasswordResetImage(), x => x.HideEmptySet( true, "pending-password-reset" ).WithTooltip( "Pending Password Reset Request" ).WithCssClass( "small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "pending-password-reset" ).WithCssClass( "small-image" ) );
			}

			var sharedMailbox = false;
			if( user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				// A classic shared mailbox always qualifies, but the online variant counts only
				// for Office 365 accounts; the tooltip names which kind it is.
				if( user.AccountType == ExchangeAccountType.SharedMailbox || ( user.IsO365Account && user.AccountType == ExchangeAccountType.OnlineSharedMailbox ) )
				{
					sharedMailbox = true;
					var sharedMailboxTooltip = user.AccountType == ExchangeAccountType.SharedMailbox ? "Shared Mailbox" : "Online Shared Mailbox";
					features.AddImage( OrganizationUsersHelper.GetThemedImage( "Exchange/shared_16.gif" ), x => x.HideEmptySet( true, "shared-mailbox" ).WithTooltip( sharedMailboxTooltip ).WithCssClass( "small-image" ) );
				}
			}

			if( !sharedMailbox )
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "shared-mailbox" ).WithCssClass( "small-image" ) );
			}

			if( user.AutoRenewPassword )
			{
				features.AddImage( OrganizationUsersHelper.GetThemedImage( "recycling.png" ), x => x.HideEmptySet( true, "auto-renew-password" ).WithTooltip( "Auto-renew Password" ).WithCssClass( "small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "auto-renew-password" ).WithCssClass( "small-image" ) );
			}

			if( user.AccountType != ExchangeAccountType.User && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				features.AddRowCommand( "OpenMailProperties", user.AccountId.ToString(), x => x.WithImage( OrganizationUsersHelper.GetThemedImage( "Exchange/exchange24.png" ), img => img.HideEmptySet( true, "open-mail-properties" ) ).WithTooltip( "Mail" ).WithCssClass( " small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "open-mail-properties" ).WithCssClass( "small-image" ) );
			}

			if( user.IsO365Account && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				// Office 365 users get a loading placeholder that carries the method name,
				// principal name and organization item id as data values, instead of a final icon.
				features.AddAsyncImage( OrganizationUsersHelper.GetThemedImage("loading.gif"),
					x => x.WithData("method", "ExchangeOnlineLogo")
						.WithData("UserPrincipalName", user.UserPrincipalName)
						.WithData("OrganizationItemId", filter.ItemID.ToString())
						.HideEmptySet(true, "exchange-online")
						.WithTooltip("Online Mailbox")
						.WithCssClass("small-image")
					,false);
			}
			else
			{
				features.AddImage(blankSelectImage, x => x.HideEmptySet(true, "exchange-online").WithCssClass("small-image"));
			}

			if( user.IsOCSUser || user.IsLyncUser )
			{
				if( user.AccountStatus != ExchangeAccountStatus.CreatingUser )
				{
					var isSkype    = SkypeHelper.isSkype( PanelSecurity.PackageId );
					// Lync users get the Skype or Lync image depending on the package, and
					// OCS-only users get the OCS image. The command argument looks like
					// "42|False|True" for account 42 that is Lync but not OCS.
					var imgName = user.IsLyncUser ? ( isSkype ? "skype16.png" : "lync16.png" ) : "ocs16.png";
					features.AddRowCommand( "OpenUCProperties", $"{user.AccountId}|{user.IsOCSUser}|{user.IsLyncUser}", x => x.WithImage( OrganizationUsersHelper.GetThemedImage( $"Exchange/{imgName}" ), img => img.HideEmptySet( true, "open-uc-properties" ) ).WithTooltip( isSkype ? "Skype" : "Lync" ).WithCssClass( " small-image" ) );
				}
				else
				{
					features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "open-uc-properties" ).WithCssClass( "small-image" ) );
				}
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "open-uc-properties" ).WithCssClass( "small-image" ) );
			}

			if( user.IsBlackBerryUser && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				features.AddRowCommand( "OpenBlackBerryProperties", user.AccountId.ToString(), x => x.WithImage( OrganizationUsersHelper.GetThemedImage( "Exchange/blackberry16.png" ), img => img.HideEmptySet( true, "open-bb-properties" ) ).WithTooltip( "BlackBerry" ).WithCssClass( " small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "open-bb-properties" ).WithCssClass( "small-image" ) );
			}

			if( user.IsOCSUser && user.AccountStatus != ExchangeAccountStatus.Pending )
			{
				features.AddImage( OrganizationUsersHelper.GetThemedImage( "Exchange/blackberry16.png" ), x => x.HideEmptySet( true, "oc-user" ).WithTooltip( "CRM" ).WithCssClass( "small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "oc-user" ).WithCssClass( "small-image" ) );
			}

			if( user.IsO365Account && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				// This makes one service call for each Office 365 row on the page, keyed by
				// PanelRequest.ItemID rather than filter.ItemID. Both license slots below depend
				// on the result.
				var licenses = ES.Services.MicrosoftOnline.GetUserO365Licenses( PanelRequest.ItemID, user.AccountId, false, false );

				// The "o365-account" slot is blank when every license is external. Otherwise,
				// including when there are no licenses, it shows the command with a tooltip built
				// only from the non-external licenses.
				if( licenses.Any() && licenses.All( l => l.IsExternal ) )
				{
					features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "o365-account" ).WithCssClass( "small-image" ) );
				}
				else if( !licenses.Any() || licenses.Any( l => !l.IsExternal ) )
				{
					features.AddRowCommand( "OpenUserO365", OrganizationUsersHelper.GetUserO365Url( user.AccountId, filter.Pid ), x => x.WithImage( _iconsHelper.GetO365Image( user.AccountId, user.IsO365Account, user.IsO365PasswordSynced, user.O365WrongAccount, licenses, isAdminAADUser ), img => img.HideEmptySet( true, "o365-account" ) ).WithTooltip( _iconsHelper.GetO365ImageTooltip( user.AccountId, user.IsO365PasswordSynced, user.O365WrongAccount, licenses.Where( l => !l.IsExternal ).ToArray(), isAzureAdmin: isAdminAADUser ) ).WithCssClass( " small-image" ) );
				}

				// The "o365-account-external" slot shows a command only when at least one license
				// is external, and its tooltip uses just those licenses.
				if( licenses.Any( l => l.IsExternal ) )
				{
					features.AddRowCommand( "OpenUserO365", OrganizationUsersHelper.GetUserO365Url( user.AccountId, filter.Pid ), x => x.WithImage( _iconsHelper.GetO365Image( user.AccountId, user.IsO365Account, user.IsO365PasswordSynced, user.O365WrongAccount, licenses, isAzureAdmin: isAdminAADUser ), img => img.HideEmptySet( true, "o365-account-external" ) ).WithTooltip( _iconsHelper.GetO365ImageTooltip( user.AccountId, user.IsO365PasswordSynced, user.O365WrongAccount, licenses.Where( l => l.IsExternal ).ToArray(), isAzureAdmin: isAdminAADUser ) ).WithCssClass( " small-image" ) );
				}
				else
				{
					features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "o365-account-external" ).WithCssClass( "small-image" ) );
				}

				//External Label
				if( licenses.Any( l => l.IsExternal ) )
				{
					// Unlike the slots above, the "External" label has no blank counterpart and is
					// added only when an external license exists.
					features.AddText( "External", x => x.WithCssClass( "pull-left label label-warning" ), true );
				}
			}
			else
			{
				// Both license slots are filled with blanks so that non-Office 365 rows keep the
				// same keys.
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "o365-account" ).WithCssClass( "small-image" ) );
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "o365-account-external" ).WithCssClass( "small-image" ) );
			}

			if( user.IsO365Account && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				features.AddAsyncImage( OrganizationUsersHelper.GetThemedImage( "loading.gif" ),
					x => x.WithData( "method", "OneDriveUsageLogo" )
					      .WithData( "UserPrincipalName", user.UserPrincipalName )
					      .WithData( "OrganizationItemId", filter.ItemID.ToString() )
					      .HideEmptySet( true, "one-drive" )
					      .WithCssClass( "small-image" )
					,false);
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "one-drive" ).WithCssClass( "small-image" ) );
			}

			if( user.IsRDSUser && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				features.AddImage( OrganizationUsersHelper.GetThemedImage( "Exchange/rds16.png" ), x => x.HideEmptySet( true, "rds-user" ).WithTooltip( "RDS" ).WithCssClass( "small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "rds-user" ).WithCssClass( "small-image" ) );
			}

			if( user.IsExistFolder && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				features.AddImage( OrganizationUsersHelper.GetThemedImage( "folder.png" ), x => x.HideEmptySet( true, "personal-folder" ).WithTooltip( "Personal Folder" ).WithCssClass( "small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "personal-folder" ).WithCssClass( "small-image" ) );
			}

			// A location id of 0 or less means no location, so the slot is blank; otherwise the
			// tooltip is the location name.
			if( user.OrganizationLocationId > 0 && user.AccountStatus != ExchangeAccountStatus.CreatingUser )
			{
				features.AddImage( OrganizationUsersHelper.GetThemedImage( "Exchange/location16.png" ), x => x.HideEmptySet( true, "location" ).WithTooltip( user.OrganizationLocationName ).WithCssClass( "small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "location" ).WithCssClass( "small-image" ) );
			}

			//Delete button
			if( !user.AllowLitigationHold && !user.MailboxDeleted && user.AccountStatus != ExchangeAccountStatus.Pending && user.AccountStatus != ExchangeAccountStatus.ArchivingInProgress && user.AccountStatus != ExchangeAccountStatus.CreatingUser && !isAdminAADUser )
			{
				// The delete argument joins the account id, the raw status filter and the location
				// id with commas, for example "42,SL-3,5". The button is withheld for litigation
				// hold, deleted mailboxes, pending, archiving or creating accounts, and the admin
				// account.
				features.AddRowCommand( "DeleteItem", user.AccountId + "," + filter.UserStatus + "," + filter.OrganizationLocationId, x => x.WithImage( OrganizationUsersHelper.GetThemedImage( "Exchange/delete.gif" ), img => img.HideEmptySet( true, "delete" ) ).WithTooltip( OrganizationUsersHelper.GetLocalizedString( "cmdDelete.ToolTip", "exchangeserver", filter.Ctl ) ).WithCssClass( " small-image" ) );
			}
			else
			{
				features.AddImage( blankSelectImage, x => x.HideEmptySet( true, "delete" ).WithCssClass( "small-image" ) );
			}

			// The cell order here fixes the grid's column order.
			row.Cells = new[] {inputCell, stateCell.Build(), principalName.Build(), primaryEmail.Build(), features.Build()};
			return row;
		}
	}
}
