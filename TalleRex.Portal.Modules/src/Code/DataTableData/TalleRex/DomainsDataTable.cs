/*
 * Builds one page of a domain grid: it normalizes the filter, fetches a page of domain rows and
 * their total count through ServersHelper, and turns each DataRow into a row of cells with links,
 * icons, text and a detach command. Column visibility is then set from the roles of the selected
 * and effective users. While mapping, helper methods call the enterprise services per row to look
 * up domain pointers, organizations and DNS records. The DNS record tooltips are cached per
 * instance in dnsRecords, so repeat lookups for the same domain within one table reuse the built
 * text.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Helpers;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;


namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
	public class DomainsDataTable : PageControlDataTable
	{
		/// <summary>
		/// Cache of built DNS tooltip text keyed by domain ID, filled by GetDomainDnsRecords; an
		/// empty string marks a domain that has no records, so the service is not called again for
		/// it.
		/// </summary>
		public Dictionary<int, string> dnsRecords;
		private readonly ServersHelper _helper;


		private const string PID_SPACE_WEBSITES = "SpaceWebSites";
		private const string PID_SPACE_EXCHANGESERVER = "SpaceExchangeServer";
		private const string PID_SPACE_MAILDOMAINS = "SpaceMailDomains";

		private const string TooltipSubDomain = "Please see Parent Domain";
		private const string Expired = "Expired";
		private const string NotChecked = "Not Checked";
		private const string NotExist = "Non-Existent";
		private const string DomainLookupToolTipHeader = "Current Real DNS Values";
		private const string DomainLookupTooltipHeaderRegistrar = "Registrar:";

		private const string DomainTypeDomain = "Top-Level Domain";
		private const string DomainTypeDomainPointer = "Domain Alias";
		private const string DomainTypeSubDomain = "Sub-domain";

		

		public DomainsDataTable()
		{
			dnsRecords = new Dictionary<int, string>();
			_helper = new ServersHelper();
		}

		

		/// <summary>
		/// The row query and the count query get the same space, server, recursion, column and
		/// pattern arguments, so TotalItems matches the rows being paged.
		/// </summary>
		public PageDataTableModel GetDomainsPaged(DomainsFilter filter)
		{

			filter.ServerID = filter.ServerID ?? 0;
			// A SpaceID of 0 is turned into -1; any other value, including null, is kept.
			filter.SpaceID = filter.SpaceID == 0 ? filter.SpaceID = -1 : filter.SpaceID;
			filter.PageSize = filter.PageSize ?? UsersHelper.GetDisplayItemsPerPage();

			// The query text is wrapped in percent signs on both sides, so an empty query becomes
			// "%%" and the filter column is matched by containment.
			var data = _helper.GetDomainsPaged(filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay,
				filter.SpaceID, filter.ServerID.Value, filter.Recursive, filter.FilterColumn, $"%{filter.Query}%");

			var total = _helper.GetDomainsPagedCount(filter.SpaceID, filter.ServerID.Value, filter.Recursive, filter.FilterColumn, $"%{filter.Query}%");

			var globalResult = new List<PageDataTableRowModel>();

			// A null DataTable yields an empty row list, but the paging model still carries the
			// separate total.
			if (data != null)
			{
				foreach (DataRow x in data.Rows)
				{
					globalResult.Add(Map(x, filter));
				}
			}

			// Column names here must match the grid's column keys; type and package columns show
			// only for non-User roles in recursive mode, while the username, server and detach
			// columns show only for Administrators.
			return new PageDataTableModel(new PageDataTabelPagingModel() { TotalItems = total, Page = filter.Page, PageSize = filter.PageSize.Value }, globalResult)
			{
				ColumnConfigurations =
				{
					new PageDataTableColumnConfiguration()
					{
						ColumnName = "DomainsType",
						Visible = PanelSecurity.SelectedUser.Role != UserRole.User && filter.Recursive
					},
					new PageDataTableColumnConfiguration()
					{
						ColumnName = "PackageName",
						Visible = PanelSecurity.SelectedUser.Role != UserRole.User && filter.Recursive
					},
					new PageDataTableColumnConfiguration()
					{
						ColumnName = "Username",
						Visible = PanelSecurity.SelectedUser.Role == UserRole.Administrator
					},
					new PageDataTableColumnConfiguration()
					{
					ColumnName = "ServerName",
					Visible = PanelSecurity.EffectiveUser.Role == UserRole.Administrator
					},
					new PageDataTableColumnConfiguration
					{
						ColumnName = "Detach",
						Visible = PanelSecurity.EffectiveUser.Role == UserRole.Administrator
					}
				}
			};
		}

		/// <summary>
		/// Produces exactly fifteen cells in a fixed order: checkbox, domain link, mail, web site,
		/// O365, organization, security, DNS status, expiration, DNS info, domain type, package,
		/// user, server and detach. Optional cells fall back to an empty placeholder so every row
		/// keeps the same column count.
		/// </summary>
		private PageDataTableRowModel Map(DataRow model, DomainsFilter filter)
		{
			var viewModel = new PageDataTableRowModel();
			viewModel.Cells = new List<PageDataTableCellModel>();

			var objDomain = model.FieldObject("DomainID");
			var domain = model.FieldString("DomainID");
			var intDomain = model.FieldInt("DomainID");

			var item = model.FieldObject("ItemID");
			var objPackage = model.FieldObject("PackageID");
			var package = model.FieldInt("PackageID");
			var packageName = model.FieldString("PackageName");

			var intMailDomain = model.FieldInt("MailDomainID");
			var mailDomain = model.FieldString("MailDomainID");

			var dName = model.FieldString("DomainName");

			var objItemType = model.FieldObject("ItemTypeID");
			var itemType = model.FieldString("ItemTypeID");

			var objMosDomainType = model.FieldObject("MosDomainType");

			var mos = model.FieldString("MosDomainType");


			var security = model.FieldBool("Security", false);
			var validMx = model.FieldBool("ValidMX", false);
			var validMxTooltip = model.FieldString("MXToolTip");

			var dnsEnabled = model.FieldBool("DNSEnabled", false);
			var isRegistered = model.FieldBool("IsRegistred", false);
			var dnsValid = model.FieldBool("DNSValid", false);
			var objDnsToolTip = model.FieldObject("DNSToolTip");
			var dnsToolTip = model.FieldString("DNSToolTip");
			var isSubDomain = model.FieldBool("IsSubDomain", false);

			var objExpirationDate = model.FieldObject("ExpirationDate");
			var objLastUpdateDate = model.FieldObject("LastUpdateDate");

			var isInstantAlias = model.FieldBool("IsInstantAlias", false);
			var isDomainPointer = model.FieldBool("IsDomainPointer", false);

			var objRegistrarName = model.FieldObject("RegistrarName");
			var strRegistrarName = model.FieldString("RegistrarName");

			var objUser = model.FieldObject("UserID");
			var user = model.FieldInt("UserID");
			var userName = model.FieldString("Username");

			var objServer = model.FieldObject("ServerID");
			var server = model.FieldString("ServerID");
			var serverName = model.FieldString("ServerName");

			var helper = new DataTableHelper();

			// One empty cell is built once and reused for every column that has nothing to show in
			// this row.
			var empty_icon = helper.AddText(string.Empty, link: true).Build();

			viewModel.Cells.Add(new DataTableHelper().AddInput("chkSelectedIds", domain, x =>
			{
				x.WithInputType("checkbox")
					.WithCssClass("select-id text-center");
			}).Build());

			var domainLink = new DataTableHelper();
			// The edit link is keyed by DomainID, with the package ID passed as SpaceID.
			domainLink.AddLink(VirtualPathUtility.ToAbsolute(GetItemEditUrl(objPackage, objDomain, filter)), x =>
			{
				x.WithText($"<b>{HttpUtility.HtmlEncode(dName)}</b>");
			});
			if (isRegistered)
				domainLink.AddImage(global::TalleRex.Portal.Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage("domain_registred.png"),
					x =>
					{
						x.WithAlt("Registered").WithTooltip("Registered").WithCssClass("small-image");
					});

			viewModel.Cells.Add(domainLink.Build());

			// The mail link appears only when the MailDomainID text is not "0"; the MosDomainType
			// and ItemTypeID checks below follow the same rule.
			if (mailDomain != "0")
			{
				var mail_icon = new DataTableHelper()
					.AddLink(
						VirtualPathUtility.ToAbsolute(NavigatePageURL(PID_SPACE_MAILDOMAINS, "ItemID", mailDomain, "SpaceID=" + filter.SpaceID)),
						x =>
						{
							x.WithTooltip("Mail")
							.WithCssClass("glyphicon glyphicon-envelope");
						})
					.Build();

				viewModel.Cells.Add(mail_icon);
			}
			else
			{
				viewModel.Cells.Add(empty_icon);
			}


			// Each of these calls fetches the domain pointers from the server, so a domain that
			// has a web site costs three pointer lookups.
			if (IsDomainUsesInWebSite(objDomain))
			{
				var webIcon = new DataTableHelper()
					.AddLink(VirtualPathUtility.ToAbsolute(GetDomainUsesInWebUrl(objDomain, filter)), x =>
					{
						x.WithTooltip(GetWebSiteName(objDomain))
						.WithCssClass("glyphicon glyphicon-globe");
					})
					.Build();
				viewModel.Cells.Add(webIcon);
			}
			else
			{
				viewModel.Cells.Add(empty_icon);
			}


			if (mos != "0")
			{
				var o365Icon = new DataTableHelper()
					.AddLink(
						VirtualPathUtility.ToAbsolute(GetDomainUsesInO365Url(objDomain, item, filter)),
						x =>
						{
							x.WithImage("\\App_Themes\\Default\\Images\\Exchange\\o365_active_24.png")
							.WithCssClass("small-image");
						})
					.Build();
				viewModel.Cells.Add(o365Icon);
			}
			else
			{
				viewModel.Cells.Add(empty_icon);
			}


			if (itemType != "0")
			{
				var orgIcon = new DataTableHelper()
					.AddLink(
						VirtualPathUtility.ToAbsolute(GetDomainUsesInOrgUrl(item)),
						x =>
						{
							x.WithTooltip(GetOrgName(item))
							.WithCssClass("glyphicon glyphicon-home");
						})
					.Build();
				viewModel.Cells.Add(orgIcon);
			}
			else
			{
				viewModel.Cells.Add(empty_icon);
			}

			if (security)
			{
				// The shield image is green when ValidMX is true and red otherwise, with the MX
				// tooltip text as its hover text.
				var lock_icon = new DataTableHelper()
					.AddRowCommand("SecurityLink", domain, x =>
					{
						x.WithImage(
							global::TalleRex.Portal.Code.DataTableData.Helpers.OrganizationUsersHelper.GetThemedImage(validMx ? "shield_16.png" : "shield_red_16.png")).WithTooltip(validMxTooltip)
							.WithCssClass("small-image");
					})
					.Build();

				viewModel.Cells.Add(lock_icon);
			}
			else
			{
				viewModel.Cells.Add(empty_icon);
			}

			var dns_enabled_column = new DataTableHelper()
				.AddText(IsDNSEnabled(dnsEnabled, dnsValid, dnsToolTip, isSubDomain), x =>
				{
					x.WithCssClass("text-center");
				}).Build();
			viewModel.Cells.Add(dns_enabled_column);



			var domain_expiration_date = new DataTableHelper()
				.AddText(GetDomainExpirationDate(objExpirationDate, objLastUpdateDate), link: true)
				.Build();

			viewModel.Cells.Add(domain_expiration_date);





			// Because of the short-circuit, DNS records are fetched only for rows that are not
			// sub-domains, instant aliases or pointers; the tooltip call below then reads the same
			// records from the cache.
			if (ShowDomainDnsInfo(objExpirationDate, objLastUpdateDate, !(isSubDomain || isInstantAlias || isDomainPointer)  && !string.IsNullOrEmpty(GetDomainDnsRecords(intDomain))))
			{
				var cellDnsRecords = new DataTableHelper()
				.AddImage("App_Themes/Default/Images/information_icon_small.gif", x =>
				{
					// A DBNull registrar name is passed as an empty string, which leaves out the
					// registrar line.
					x.WithTooltip(GetDomainTooltip(intDomain, objRegistrarName != System.DBNull.Value ? strRegistrarName : string.Empty));

				}).Build();
				viewModel.Cells.Add(cellDnsRecords);
			}
			else
			{
				viewModel.Cells.Add(empty_icon);
			}


			var domainTypeCell = new DataTableHelper()
				.AddText(GetDomainTypeName(isSubDomain, isInstantAlias, isDomainPointer), link: true)
				.Build();

			viewModel.Cells.Add(domainTypeCell);


			var helper2 = new DataTableHelper();


			var item2 = helper2.AddLink(VirtualPathUtility.ToAbsolute(GetSpaceHomePageUrl(package)), x =>
				{
					x.WithText(HttpUtility.HtmlEncode(packageName));
				}).Build();

			viewModel.Cells.Add(item2);

			var helper3 = new DataTableHelper();


			var item3 = helper3.AddLink(VirtualPathUtility.ToAbsolute(GetUserHomePageUrl(user)), x =>
			{
				x.WithText(HttpUtility.HtmlEncode(userName));
			}).Build();

			viewModel.Cells.Add(item3);

			var helper4 = new DataTableHelper();


			var item4 = helper4.AddLink(VirtualPathUtility.ToAbsolute(GetItemsPageUrl("ServerID", server)), x =>
			{
				x.WithText(HttpUtility.HtmlEncode(serverName));
			}).Build();

			viewModel.Cells.Add(item4);

			// The detach command carries the domain ID and asks for confirmation before it runs.
			var detach_icon = new DataTableHelper()
				.AddRowCommand("Detach", domain, x =>
				{

					x.WithConfirmation("Remove this item?")
						.WithText("<a>Detach</a>");
				})
				.Build();

			viewModel.Cells.Add(detach_icon);


			return viewModel;
		}

		public string NavigatePageURL(string pageId, string keyName, string keyValue, params string[] additionalParams)
		{
			return PortalUtils.NavigatePageURL(pageId, keyName, keyValue, additionalParams);
		}

		/// <summary>
		/// Both IDs are turned into text with ToString, so a null item ID would throw here.
		/// </summary>
		public string GetItemEditUrl(object packageId, object itemId, DomainsFilter filter)
		{
			return EditUrl("DomainID", itemId.ToString(), "edit_item", filter.Pid, filter.Mid, "SpaceID=" + packageId);
		}

		

		/// <summary>
		/// A domain counts as used by a web site when at least one of its pointers has a non-empty
		/// WebSiteName.
		/// </summary>
		protected bool IsDomainUsesInWebSite(object domain)
		{
			DomainInfo[] domains = ES.Services.Servers.GetDomainPointers((int)domain);
			if (domains != null)
				if (domains.Where(domainItem => domainItem.WebSiteName != null && domainItem.WebSiteName.Length > 0).Count() == 0)
					return false;

			return true;
		}

		/// <summary>
		/// Returns "Web Site: " plus the first non-empty WebSiteName among the pointers, or an
		/// empty string when none has one.
		/// </summary>
		protected string GetWebSiteName(object domain)
		{
			DomainInfo[] domains = ES.Services.Servers.GetDomainPointers((int)domain);
			if (domains != null)
				if (domains.Where(domainItem => domainItem.WebSiteName != null && domainItem.WebSiteName.Length > 0).Count() > 0)
					return "Web Site: " + domains.Where(domainItem => domainItem.WebSiteName != null && domainItem.WebSiteName.Length > 0).First().WebSiteName;
			return "";
		}

		/// <summary>
		/// The link targets the web site of the first pointer returned, not necessarily the one
		/// whose name is shown in the tooltip.
		/// </summary>
		protected string GetDomainUsesInWebUrl(object domain, DomainsFilter filter)
		{
			DomainInfo[] domains = ES.Services.Servers.GetDomainPointers((int)domain);
			if (domains.Length > 0)
			{
				return NavigatePageURL(PID_SPACE_WEBSITES, "ItemID", domains[0].WebSiteId.ToString(),
					"SpaceID=" + filter.SpaceID,
					"ctl=edit_item",
					"moduleDefId=WebSites");
			}

			return "";
		}

		/// <summary>
		/// A null domain leaves the DomainID parameter with an empty value.
		/// </summary>
		protected string GetDomainUsesInO365Url(object domain, object item, DomainsFilter filter)
		{
			return NavigatePageURL(PID_SPACE_EXCHANGESERVER, "ItemID", item.ToString(),
				"SpaceID=" + filter.SpaceID,
				"ctl=o365_domain_settings",
				"DomainID=" + (domain != null ? domain.ToString() : null),
				"moduleDefId=ExchangeServer");
		}

		protected string GetDomainUsesInOrgUrl(object item)
		{

			// The space comes from the current request rather than from the filter, and its cached
			// package context decides which Exchange control is opened.
			var packageId = PanelRequest.SpaceID;

			PackageContext cntx = PackagesHelper.GetCachedPackageContext(packageId);

			var isOrg = false;
			if (cntx != null)
				isOrg = cntx.Groups.ContainsKey("Exchange");

			// Spaces whose context has an "Exchange" group open the "domains" control; all others,
			// including those with no context, open "org_domains".
			if (isOrg)
				return NavigatePageURL(PID_SPACE_EXCHANGESERVER, "ItemID", item.ToString(),
				"SpaceID=" + packageId,
				"ctl=domains",
				"moduleDefId=ExchangeServer");
			return NavigatePageURL(PID_SPACE_EXCHANGESERVER, "ItemID", item.ToString(),
				"SpaceID=" + packageId,
				"ctl=org_domains",
				"moduleDefId=ExchangeServer");
		}

		protected string GetOrgName(object item)
		{
			// The item ID is unboxed as int, so the row value must be a boxed int.
			Organization org = ES.Services.Organizations.GetOrganization((int)item);
			if (org == null) return string.Empty;
			return "Organization: " + org.Name;
		}

		/// <summary>
		/// Returns an empty string when DNS is disabled; otherwise it returns a check-mark span,
		/// blue when valid and red when not, with the tooltip HTML-encoded into a title attribute
		/// when one is present.
		/// </summary>
		protected string IsDNSEnabled(bool enabled, bool valid, string tooltip, bool isSubDomain)
		{
			if (enabled)
			{
				// For an invalid sub-domain the row's own tooltip is replaced by the pointer to
				// the parent domain.
				if (!valid & isSubDomain)
				{
					tooltip = TooltipSubDomain;
				}

				return "<span class=\"glyphicon glyphicon-ok" + (valid ? " text-primary" : " text-red") + "\" " +
						(string.IsNullOrEmpty(tooltip) ? "" : "data-toggle=\"tooltip\" title=\"" + HttpUtility.HtmlEncode(tooltip) + "\"") + "></span>";

			}
			return "";
		}
		/// <summary>
		/// DBNull or any non-DateTime value casts to null. For example, a past expiration gives
		/// "Expired", a future one gives its short date, no expiration with a last-update date
		/// gives "Non-Existent", and neither gives "Not Checked".
		/// </summary>
		public string GetDomainExpirationDate(object expirationDateObject, object LastUpdateDateObject)
		{
			// cast to typed
			var expirationDateObject2 = expirationDateObject as System.DateTime?;
			var LastUpdateDateObject2 = LastUpdateDateObject as System.DateTime?;
			if (expirationDateObject2.HasValue && expirationDateObject2.Value < System.DateTime.Now)
			{
				return Expired;
			}
			if (expirationDateObject2.HasValue)
				return expirationDateObject2.Value.ToShortDateString();

			return (LastUpdateDateObject2.HasValue ? NotExist : NotChecked);
		}

		/// <summary>
		/// Shows the info cell only for top-level domains whose expiration date is known and not
		/// yet past; an expired date or a missing date hides it.
		/// </summary>
		public bool ShowDomainDnsInfo(object expirationDateObject, object LastUpdateDateObject, bool isTopLevelDomain)
		{
			// cast to typed
			var expirationDateObject2 = expirationDateObject as System.DateTime?;
			var LastUpdateDateObject2 = LastUpdateDateObject as System.DateTime?;
			if (!isTopLevelDomain)
			{
				return false;
			}
			if (expirationDateObject2.HasValue && expirationDateObject2.Value < System.DateTime.Now)
			{
				return false;
			}
			if (expirationDateObject2.HasValue)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The text is built as the header line, a blank line, and one "Type: Value" line per
		/// record, each part HTML-encoded and joined with "&lt;br/&gt;"; for two records that makes
		/// four joined parts.
		/// </summary>
		public string GetDomainDnsRecords(int domainId)
		{
			if (dnsRecords.ContainsKey(domainId))
			{
				return dnsRecords[domainId];
			}
			else
			{
				// The service result is enumerated once into a list so it can be both tested for
				// emptiness and projected.
				var result = ES.Services.Servers.GetDomainDnsRecords(domainId).ToList();
				if (!result.Any())
				{
					dnsRecords.Add(domainId, string.Empty);
					return string.Empty;
				}
				var txtDnsRecords = DomainLookupToolTipHeader;
				var sList = new List<string>();
				sList.Add(txtDnsRecords);
				sList.Add(" ");
				sList.AddRange(result.Select(x => string.Format("{0}: {1}", HttpUtility.HtmlEncode(x.RecordType.ToString()), HttpUtility.HtmlEncode(x.Value))));

				dnsRecords.Add(domainId, string.Join("<br/>", sList));
				return dnsRecords[domainId];
			}
		}

		/// <summary>
		/// With a registrar the list holds the registrar line and a "&lt;br/&gt;", which join to
		/// "Registrar: X&lt;br/&gt;&lt;br/&gt;" before the DNS text is appended; without one, only
		/// the DNS text is returned.
		/// </summary>
		public string GetDomainTooltip(int domainId, string registrar)
		{
			string dnsConfiguration = GetDomainDnsRecords(domainId);
			var tooltipList = new List<string>();
			if (!string.IsNullOrEmpty(registrar))
			{
				string txtRegistrar = DomainLookupTooltipHeaderRegistrar;
				tooltipList.Add(txtRegistrar + " " + HttpUtility.HtmlEncode(registrar));
				tooltipList.Add("<br/>");
			}
			return string.Join("<br/>", tooltipList) + dnsConfiguration;
		}

		/// <summary>
		/// The instant-alias flag does not affect the result; a domain pointer takes precedence
		/// over a sub-domain, and anything else is reported as a top-level domain.
		/// </summary>
		public string GetDomainTypeName(bool isSubDomain, bool isInstantAlias, bool isDomainPointer)
		{
			if (isDomainPointer)
				return DomainTypeDomainPointer;
			if (isSubDomain)
				return DomainTypeSubDomain;

			return DomainTypeDomain;
		}

		public string NavigateURL(string keyName, string keyValue, params string[] additionalParams)
		{
			return PortalUtils.NavigateURL(keyName, keyValue, additionalParams);
		}

		public string GetSpaceHomePageUrl(int spaceId)
		{
			return NavigateURL("SpaceID", spaceId.ToString());
		}

		public string GetUserHomePageUrl(int userId)
		{
			return PortalUtils.GetUserHomePageUrl(userId);
		}

		/// <summary>
		/// The link always uses the current package ID as SpaceID and adds the given pair as
		/// "name=value", for example "ServerID=5".
		/// </summary>
		public string GetItemsPageUrl(string parameterName, string parameterValue)
		{
			return NavigateURL("SpaceID", PanelSecurity.PackageId.ToString(), parameterName + "=" + parameterValue);
		}
	}
}
