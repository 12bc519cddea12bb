<%@ Page Language="C#" AutoEventWireup="true" Inherits="Dordenor.PanelResponse" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Dordenor</title></head>
<body>
    <form id="ifrmTest" runat="server">
        <asp:HiddenField ID="IsComplete" runat="server" Value="0" />
        <h2><asp:Label ID="LabelTitle" runat="server" /></h2>
        <p><asp:Label ID="LabelMessage1" runat="server" /></p>
        <p><asp:Label ID="LabelMessage2" runat="server" /></p>
    </form>
</body>
</html>
