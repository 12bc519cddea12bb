<%@ Page Title="Change Password" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" Inherits="Dordenor.Account.ChangePassword" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ChangePassword ID="ChangeUserPassword" runat="server" SuccessPageUrl="~/Account/ChangePasswordSuccess.aspx">
        <SuccessTemplate>
            Your password has been changed. <a href="ChangePasswordSuccess.aspx">Continue</a>
        </SuccessTemplate>
    </asp:ChangePassword>
</asp:Content>
