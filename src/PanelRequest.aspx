<%@ Page Language="C#" AutoEventWireup="true" Inherits="Dordenor.PanelRequest" %>
<!DOCTYPE html>
<html>
<head><title>Dordenor</title></head>
<body>
    <form runat="server">
    <% if (!String.IsNullOrEmpty((string)Session["dordenorURL"]) && Session["parmlist"] != null) { %>
        <iframe src="<%: (string)Session["dordenorURL"] + Session["parmlist"] %>" style="width:100%;height:95vh;border:0"></iframe>
    <% } %>
    </form>
</body>
</html>
