<%@ Page Title="Home" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" Inherits="Dordenor._Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Welcome to Dordenor</h2>
    <p>The ERP opens PanelRequest.aspx to hand a payment request to the Dordenor panel.</p>
</asp:Content>
