/*
 * Shows a pageable, multi-select grid of ten generated rows, keeps each page's ticked rows in
 * session state across postbacks, can narrow the grid to just the ticked rows, and exports the
 * grid to PDF. The grid and its table are rebuilt on every request in Page_Load, and the grid's
 * events drive the rest. Leaving a page or sorting saves that page's ticks as "itemIndex:ID"
 * strings in a session Hashtable keyed by page index, and PreRender restores them after a page
 * change. The filter button joins all saved IDs into a session string that NeedDataSource turns
 * into a row filter.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;

namespace RadGridExport
{
    public partial class _Default : System.Web.UI.Page
    {
        /// <summary>
        /// A new grid is made on each request and placed into gridContent by loadDynamicGrid.
        /// </summary>
        RadGrid radGrid = new RadGrid();
        DataTable dt = null;

        const string NAME = "NAME";
        const string ID = "ID";
        /// <summary>
        /// Number of generated data columns, named Col0 to Col4.
        /// </summary>
        const int COLCOUNT = 5;

        /// <summary>
        /// Set by GetSessionIndexHash, while the methods that use the table work through a local of
        /// the same name.
        /// </summary>
        Hashtable selectedIndexesPerPage = null;
        /// <summary>
        /// Set by PageIndexChanged and read in PreRender of the same request, and false again at
        /// the start of each request.
        /// </summary>
        bool pageChanged = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // A fresh visit drops the ticks and the filter remembered from an earlier visit in this
                // session.
                ClearSessionIndexHash();
                Session["SelectedItems"] = null;
            }
            // This runs on postbacks too, because a grid made in code must exist again, with its
            // handlers, before ASP.NET can restore its state and raise its events.
            loadDynamicGrid();
        }

        protected void btnFilter_Click(object sender, EventArgs e)
        {
            Session["isFiltered"] = true;
            // The shown page's ticks are saved first so they count in the filter.
            SaveSelectedItemsPerPage();
            LoadFilteredSelectedItems();
            // Back to page 0, since the filtered rows may fill fewer pages than the page index
            // shown.
            radGrid.CurrentPageIndex = 0;
            radGrid.Rebind();
        }
 
       private void loadDynamicGrid()
        {
            dt = new DataTable();

            DataColumn dcID = new DataColumn(ID,typeof(int));
            // With the default seed 0 and step 1, the ten rows get IDs 0 to 9, the keys saved with
            // each tick and used in the filter.
            dcID.AutoIncrement = true;
            dt.Columns.Add(dcID);

            DataColumn dcName = new DataColumn(NAME,typeof(string));
            dt.Columns.Add(dcName);

            for (int i = 0; i < COLCOUNT; i++)
            {
            	DataColumn dcData = new DataColumn("Col"+i.ToString(),typeof(string));
                dt.Columns.Add(dcData);
            }

            // Ten rows at PageSize 3 make four pages when unsorted: IDs 0-2, 3-5, 6-8 and 9.
            for (int i = 0; i < 10; i++)
            {
                DataRow dr = dt.NewRow();
                dr[NAME] = "Row-" + Convert.ToString((i+1));
                for (int j = 0; j < COLCOUNT; j++)
                {
                    dr["Col"+j.ToString()] = "Row-" + Convert.ToString((i + 1)) + " Col-" + j.ToString();
                }
                dt.Rows.Add(dr);
            }

            radGrid.ID = "RadGrid1";
            radGrid.AllowMultiRowSelection = true;
            radGrid.AllowPaging = true;
            radGrid.PageSize = 3;
            radGrid.NeedDataSource += new GridNeedDataSourceEventHandler(radGrid_NeedDataSource);
            radGrid.PageIndexChanged += new GridPageChangedEventHandler(radGrid_PageIndexChanged);
            radGrid.SortCommand += new GridSortCommandEventHandler(radGrid_SortCommand);
            radGrid.PreRender += new EventHandler(radGrid_PreRender);
            // The ID data key lets SaveSelectedItemsPerPage read each selected row's ID.
            radGrid.MasterTableView.DataKeyNames = new string[] { ID };
            GridTemplateColumn gtcCheckBox = new GridTemplateColumn();
            gtcCheckBox.ItemTemplate = new checkBoxItemTemplate();
            radGrid.MasterTableView.Columns.Add(gtcCheckBox);
            gridContent.Controls.Add(radGrid);
        }
        void radGrid_PreRender(object sender, EventArgs e)
        {
            if (Session["SelectedItems"] != null)
            {
            }
            else if (pageChanged)
            {
                // Ticks are restored only while unfiltered, because the filtered rows no longer
                // match the saved page positions, and only on a page just moved to: while a page
                // stays, its boxes hold its ticks.
                LoadSelectedItems();
            }
        }

        void radGrid_SortCommand(object source, GridSortCommandEventArgs e)
        {
            SaveSelectedItemsPerPage();
        }

        void radGrid_PageIndexChanged(object source, GridPageChangedEventArgs e)
        {
            // The shown ticks are saved before the grid rebinds to the new page.
            SaveSelectedItemsPerPage();
            pageChanged = true;
        }

        void radGrid_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            if (Session["SelectedItems"] != null)
            {
                // DataTable.Select with an IN list, e.g. "ID in (0,4)", yields just those rows as
                // a DataRow array.
                radGrid.DataSource = dt.Select(ID + " in (" + Session["SelectedItems"].ToString() + ")");
            }
            else
                radGrid.DataSource = dt;
        }

        protected void btnExportPDF_Click(object sender, EventArgs e)
        {
            RadGrid grid = gridContent.FindControl("RadGrid1") as RadGrid;
            GridTableView tbl = grid.MasterTableView;
            tbl.Style["font-size"] = "4pt";
            tbl.Style["font-family"] = "Arial Narrow";
            tbl.BorderStyle = BorderStyle.None;
            grid.BorderStyle = BorderStyle.None;

            // Margins and a 297 by 210 mm page give a landscape A4 sheet, and ExportOnlyData asks
            // for the data without the grid's controls.
            grid.ExportSettings.Pdf.PageLeftMargin = Unit.Parse("10mm");
            grid.ExportSettings.Pdf.PageRightMargin = Unit.Parse("10mm");
            grid.ExportSettings.Pdf.PageWidth = Unit.Parse("297mm");
            grid.ExportSettings.Pdf.PageHeight = Unit.Parse("210mm");
            grid.ExportSettings.ExportOnlyData = true;
            grid.ExportSettings.OpenInNewWindow = true;
            grid.MasterTableView.ExportToPdf();
        }
        private void SaveSelectedItemsPerPage()
        {
            Hashtable selectedIndexesPerPage = GetSessionIndexHash();
            ArrayList listIndexID = new ArrayList();
            foreach (GridItem item in radGrid.SelectedItems)
            {
                // Each entry pairs the row's position on its page with its ID, so the second row
                // of page 1 (ID 4) gives "1:4". The position serves LoadSelectedItems and the ID
                // serves the filter.
                listIndexID.Add(item.ItemIndex + ":" + (item as GridDataItem).GetDataKeyValue(ID));
            }
            if (listIndexID.Count > 0)
            {
                selectedIndexesPerPage[radGrid.MasterTableView.CurrentPageIndex] = listIndexID;
            }
            else if (Session["SelectedItems"] == null)
            {
                // A shown page with no ticks drops its list. Filtered rows show no ticks, so their
                // pages keep theirs.
                selectedIndexesPerPage.Remove(radGrid.MasterTableView.CurrentPageIndex);
            }
            // Writing the table back keeps one newly made by GetSessionIndexHash.
            Session["selectedIndexesPerPage"] = selectedIndexesPerPage;
        }

        private void LoadSelectedItems()
        {
            Hashtable selectedIndexesPerPage = GetSessionIndexHash();
            if (selectedIndexesPerPage != null && selectedIndexesPerPage.Count > 0)
            {
                ArrayList listIndexID = (ArrayList)selectedIndexesPerPage[radGrid.CurrentPageIndex];
                for (int i = 0; listIndexID != null && i < listIndexID.Count; i++)
                {
                    // Only the position before the colon is used, to find the row at that place on
                    // the page now shown.
                    int index = int.Parse(listIndexID[i].ToString().Split(':')[0]);
                    GridDataItem item = radGrid.MasterTableView.Items[index];
                    CheckBox check = item.FindControl("chkBox1") as CheckBox;
                    if (check != null) check.Checked = true;
                    item.Selected = true;
                }
            }
        }

        private void LoadFilteredSelectedItems()
        {
            Hashtable selectedIndexesPerPage = GetSessionIndexHash();
            if (selectedIndexesPerPage != null && selectedIndexesPerPage.Count > 0)
            {
                string IDs = "";
                foreach (var Key in selectedIndexesPerPage.Keys)
                {

                    for (int i = 0; i < ((ArrayList)selectedIndexesPerPage[Key]).Count; i++)
                    {
                        // The IDs after each colon are joined with commas, so pages holding "0:0"
                        // and "1:4" give "0,4". Hashtable key order is not fixed, which does not
                        // matter in an IN list.
                        IDs = IDs + ((ArrayList)selectedIndexesPerPage[Key])[i].ToString().Split(':')[1] + ",";
                    }
                }
                // Drops the trailing comma. The string is not empty here because only non-empty
                // lists are stored and the table has at least one entry.
                IDs = IDs.Substring(0, IDs.Length - 1);
                Session["SelectedItems"] = IDs;
            }
        }

        /// <summary>
        /// Returns the session table, or a new empty one not yet in session, and puts it in the
        /// selectedIndexesPerPage field either way.
        /// </summary>
        private Hashtable GetSessionIndexHash()
        {
            if (Session["selectedIndexesPerPage"] == null)
            {
                selectedIndexesPerPage = new Hashtable();
            }
            else
            {
                selectedIndexesPerPage = (Hashtable)Session["selectedIndexesPerPage"];
            }
            return selectedIndexesPerPage;
        }
        private void ClearSessionIndexHash()
        {
            Session["selectedIndexesPerPage"] = null;
        }

    }

    /// <summary>
    /// Gives each grid row an auto-posting checkbox with the ID chkBox1, the ID LoadSelectedItems
    /// looks for.
    /// </summary>
    public class checkBoxItemTemplate : ITemplate
    {
        public void InstantiateIn(System.Web.UI.Control container)
        {
            CheckBox chkBox = new CheckBox();
            chkBox.AutoPostBack = true;

            chkBox.ID = "chkBox1";
            chkBox.CheckedChanged += new EventHandler(chkBox_CheckedChanged);
            container.Controls.Add(chkBox);
        }

        private void chkBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chkToggle = (CheckBox)sender;
            // The checkbox's naming container is the grid row it sits in.
            GridDataItem gridDataItem = (GridDataItem)chkToggle.NamingContainer;
            // Copies the tick into the row's Selected flag, so radGrid.SelectedItems lists the
            // ticked rows when SaveSelectedItemsPerPage reads it.
            gridDataItem.Selected = chkToggle.Checked;
        }
    }
}
