<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.Subscriptions_Add" %>
<asp:Repeater ID="repeater1" runat="server" OnItemDataBound="repeater1_OnItemDataBound">
    <ItemTemplate>
        <h3><%# Eval("CategoryName") %></h3>
        <asp:Repeater ID="repeater2" runat="server" OnItemDataBound="repeater2_OnItemDataBound">
            <ItemTemplate>
                <div class="row">
                    <asp:Repeater ID="repeater3" runat="server" OnItemCommand="repeater3_OnItemCommand">
                        <ItemTemplate>
                            <div class="col-sm-3 panel <%# Eval("Color") %>">
                                <h4><%# Eval("Name") %></h4>
                                <%# Eval("PriceValue") %>
                                <p><%# Eval("Info") %></p>
                                <asp:LinkButton ID="btnPurchase" runat="server" CommandName="Purchase" CommandArgument='<%# Eval("Id") %>' Text="Purchase" />
                            </div>
                        </ItemTemplate>
                    </asp:Repeater>
                </div>
            </ItemTemplate>
        </asp:Repeater>
    </ItemTemplate>
</asp:Repeater>
