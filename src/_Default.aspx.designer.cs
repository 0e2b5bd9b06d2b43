namespace RadGridExport
{
    public partial class _Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;

        protected global::System.Web.UI.WebControls.PlaceHolder gridContent;

        protected global::System.Web.UI.WebControls.Button btnExportPdf;

        protected global::System.Web.UI.WebControls.Button btnFilter;
    }
}
