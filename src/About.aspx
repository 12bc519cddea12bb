<%@ Page Title="About" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" Inherits="Dordenor.About" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>About</h2>
    <p>Dordenor hands payment requests from A+, SX.e or Facts to the Dordenor panel and takes its answers back.</p>
</asp:Content>
