// Stand-in for the grid library Telerik.Web.UI, which no registry serves: only the members that
// src/ calls, written from those calls. The grid rebinds through NeedDataSource on every request.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public delegate void GridNeedDataSourceEventHandler(object source, GridNeedDataSourceEventArgs e);
    public delegate void GridPageChangedEventHandler(object source, GridPageChangedEventArgs e);
    public delegate void GridSortCommandEventHandler(object source, GridSortCommandEventArgs e);
    public class GridNeedDataSourceEventArgs : EventArgs { }
    /// <summary>
    /// Telerik's GridPageChangedEventArgs carries NewPageIndex; here it is empty, so handlers
    /// cannot learn the target page.
    /// </summary>
    public class GridPageChangedEventArgs : EventArgs { }
    public class GridSortCommandEventArgs : EventArgs { }
    public class RadScriptManager : Control { }
    public class RadCodeBlock : Control { }

    public class RadGrid : WebControl, INamingContainer, IPostBackEventHandler
    {
        public bool AllowMultiRowSelection { get; set; }
        public bool AllowPaging { get; set; }
        public int PageSize { get; set; }
        public object DataSource { get; set; }
        public GridTableView MasterTableView { get; private set; }
        public GridExportSettings ExportSettings { get; } = new GridExportSettings();
        public event GridNeedDataSourceEventHandler NeedDataSource;
        public event GridPageChangedEventHandler PageIndexChanged;
        /// <summary>
        /// SortCommand is never raised in this stub; Telerik raises it when a sortable column
        /// header is clicked.
        /// </summary>
        public event GridSortCommandEventHandler SortCommand;

        public RadGrid() : base(HtmlTextWriterTag.Div)
        {
            MasterTableView = new GridTableView(this);
            Controls.Add(MasterTableView);
        }

        public int CurrentPageIndex
        {
            get { return MasterTableView.CurrentPageIndex; }
            set { MasterTableView.CurrentPageIndex = value; }
        }

        public List<GridItem> SelectedItems
        {
            get { return MasterTableView.Items.Where(item => item.Selected).ToList<GridItem>(); }
        }

        public void Rebind()
        {
            if (NeedDataSource != null) NeedDataSource(this, new GridNeedDataSourceEventArgs());
            DataTable table = DataSource as DataTable;
            MasterTableView.Bind(table != null ? table.Rows : (IEnumerable)DataSource);
        }

        // Binds on every request, so the items and their tick boxes exist before their events are raised.
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Telerik raises NeedDataSource only when the grid needs data, and on other postbacks
            // rebuilds its items from view state.
            Rebind();
        }

        // A pager link posts back the new page index; the handlers still see the page being left.
        public void RaisePostBackEvent(string eventArgument)
        {
            if (PageIndexChanged != null) PageIndexChanged(this, new GridPageChangedEventArgs());
            CurrentPageIndex = int.Parse(eventArgument);
            Rebind();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            for (int i = 0; AllowPaging && i < MasterTableView.PageCount; i++)
            {
                writer.Write("<a href=\"{0}\">{1}</a> ", Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString()), i + 1);
            }
        }
    }

    public class GridExportSettings
    {
        public bool ExportOnlyData { get; set; }
        public bool OpenInNewWindow { get; set; }
        public GridPdfSettings Pdf { get; } = new GridPdfSettings();
    }

    public class GridPdfSettings
    {
        public Unit PageLeftMargin { get; set; }
        public Unit PageRightMargin { get; set; }
        public Unit PageWidth { get; set; }
        public Unit PageHeight { get; set; }
    }
}
