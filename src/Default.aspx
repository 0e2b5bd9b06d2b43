<%@ Page Language="C#" Inherits="RadGridExport._Default" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<html>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <telerik:RadCodeBlock ID="RadCodeBlock1" runat="server" />
        <asp:PlaceHolder ID="gridContent" runat="server" />
        <asp:Button ID="btnExportPdf" runat="server" Text="Export to PDF" OnClick="btnExportPDF_Click" />
        <asp:Button ID="btnFilter" runat="server" Text="Filter" OnClick="btnFilter_Click" />
    </form>
</body>
</html>
