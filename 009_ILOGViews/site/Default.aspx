<%@ Page Language="C#" %>
<%@ Register TagPrefix="ilog" Namespace="ILOG.Views.Web.UI" Assembly="ILOG.Views" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TreeTable</title>
</head>
<body>
    <form id="form1" runat="server">
        <ilog:TreeTable ID="Table" runat="server" Width="400" Height="200" />
    </form>
</body>
</html>
