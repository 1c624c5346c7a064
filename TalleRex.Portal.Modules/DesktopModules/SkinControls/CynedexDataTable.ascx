<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.CynedexDataTable" %>
<%@ Import Namespace="System.Linq" %>
<%-- Filled in the browser by CynedexDataTable.js: the API address, the columns (their JSON) and the table's options ride on the data-mspctable attributes. --%>
<div class="cynedex-data-table <%= CssClass %>" data-mspctable="<%= Name %>"
     data-mspctable-apiurl="<%= HttpUtility.HtmlAttributeEncode(ApiUrl) %>"
     data-mspctable-columns="<%= HttpUtility.HtmlAttributeEncode("[" + string.Join(",", Template.Columns.Select(c => c.Json)) + "]") %>"
     data-mspctable-sort="<%= DefaulSortColumn %>"
     data-mspctable-state="<%= CurrentState.ClientID %>" data-mspctable-command="<%= CynedexDataTableComand.ClientID %>"
     data-mspctable-pagesize="10" data-mspctable-onrowload="<%= OnRowLoad %>"
     data-mspctable-autoreload="<%= AutoReloadAfter %>" data-mspctable-filters="<%= Template.CustomFilters?.FiltersBlockId %>">
<asp:HiddenField ID="CurrentState" runat="server" />
<asp:HiddenField ID="CurrentInnerState" runat="server" />
<asp:HiddenField ID="CynedexDataTableComand" runat="server" />
<div class="mspctable-title"<%= HideTitle ? " hidden" : "" %>><div id="PanelHeader" runat="server"></div></div>
<div class="mspctable-filters">
<asp:Panel ID="FilterColumnPanel" runat="server" />
<asp:Panel ID="FilterColumnRightPanel" runat="server" />
</div>
<div class="mspctable-search"<%= HideFilter ? " hidden" : "" %>><input type="search" data-bind="textInput: query, event: { keydown: searchKey }" /></div>
<div class="mspctable-actions"<%= HideActions ? " hidden" : "" %>><asp:Panel ID="ActionsPanel" runat="server" /></div>
<div class="alert" data-bind="visible: message, css: message() ? 'alert-' + message().css : ''"><b data-bind="text: message() && message().title"></b> <span data-bind="text: message() && message().description"></span></div>
<table class="table">
<thead<%= HideHeaders ? " hidden" : "" %>><asp:TableHeaderRow ID="dataTableHeader" runat="server" /></thead>
<tbody data-bind="foreach: { data: rows, afterRender: rowRendered }">
<tr data-bind="css: { selected: IsSelected }, foreach: Cells"><td data-bind="visible: $root.cellVisible($index()), css: CssClass, style: { whiteSpace: Nowrap ? 'nowrap' : '' }, template: { name: 'cynedex-data-table-item', foreach: Items }"></td></tr>
</tbody>
</table>
<div class="mspctable-footer"<%= HideFooter ? " hidden" : "" %>>
<span data-bind="text: total"></span>
<span data-bind="visible: pageCount() > 1"><a href="#" data-bind="click: previous">&laquo;</a>
<!-- ko foreach: pages --><a href="#" data-bind="text: $data, click: $root.goTo, style: { fontWeight: $data === $root.page() ? 'bold' : '' }"></a> <!-- /ko -->
<a href="#" data-bind="click: next">&raquo;</a></span>
</div>
</div>
