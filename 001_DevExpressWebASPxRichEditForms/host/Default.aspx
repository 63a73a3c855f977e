<%@ Page Language="C#" %>
<%@ Register TagPrefix="re" Namespace="DevExpress.Web.ASPxRichEdit.Forms" Assembly="DevExpress.Web.ASPxRichEdit.Forms" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Multi-level numbering list</title>
</head>
<body>
    <form id="form1" runat="server">
        <re:MultiLevelNumberingListDialog ID="Dialog" runat="server" />
    </form>
</body>
</html>
