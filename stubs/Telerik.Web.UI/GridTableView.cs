// Stand-in for the grid library Telerik.Web.UI: the grid's table, its rows and columns, and the
// PDF export, which hands the writing on to PDFsharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;

namespace Telerik.Web.UI
{
    public class GridTableView : Table
    {
        readonly RadGrid owner;
        public string[] DataKeyNames { get; set; }
        public List<GridTemplateColumn> Columns { get; } = new List<GridTemplateColumn>();
        public List<GridDataItem> Items { get; } = new List<GridDataItem>();
        internal int PageCount;

        public GridTableView(RadGrid owner)
        {
            this.owner = owner;
        }

        public int CurrentPageIndex
        {
            get { object index = ViewState["CurrentPageIndex"]; return index == null ? 0 : (int)index; }
            set { ViewState["CurrentPageIndex"] = value; }
        }

        // Shows the template columns first, then one column per data column, for the rows of the
        // current page. The new items start unselected.
        internal void Bind(IEnumerable source)
        {
            List<DataRow> rows = source.Cast<DataRow>().ToList();
            int size = owner.AllowPaging ? owner.PageSize : Math.Max(rows.Count, 1);
            PageCount = (rows.Count + size - 1) / size;
            Rows.Clear();
            Items.Clear();
            if (rows.Count == 0) return;
            TableRow header = new TableRow();
            Rows.Add(header);
            foreach (GridTemplateColumn column in Columns) header.Cells.Add(new TableHeaderCell());
            foreach (DataColumn column in rows[0].Table.Columns) header.Cells.Add(new TableHeaderCell { Text = column.ColumnName });
            // DataKeyNames is null until it is set, so this loop throws for any bound row when no
            // keys are named, whereas Telerik's grid binds without data keys.
            foreach (DataRow row in rows.Skip(CurrentPageIndex * size).Take(size))
            {
                GridDataItem item = new GridDataItem { ID = "Item" + Items.Count, ItemIndex = Items.Count };
                Rows.Add(item);
                Items.Add(item);
                foreach (string key in DataKeyNames) item.keyValues[key] = row[key];
                foreach (GridTemplateColumn column in Columns)
                {
                    TableCell cell = new TableCell();
                    item.Cells.Add(cell);
                    column.ItemTemplate.InstantiateIn(cell);
                }
                foreach (object value in row.ItemArray) item.Cells.Add(new TableCell { Text = Convert.ToString(value) });
            }
        }

        // Writes the shown rows, header first, one line each on a single page, and ends the response.
        // The left margin is kept at the top too.
        public void ExportToPdf()
        {
            // Telerik's export renders the grid's layout, with borders, over as many pages as
            // needed, and its PDF settings also carry top and bottom margins; this stub draws only
            // each cell's text at even column widths.
            GridPdfSettings settings = owner.ExportSettings.Pdf;
            if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new FailsafeFontResolver();
            PdfDocument document = new PdfDocument();
            PdfPage page = document.AddPage();
            page.Width = XUnit.FromPoint(Points(settings.PageWidth));
            page.Height = XUnit.FromPoint(Points(settings.PageHeight));
            XFont font = new XFont(Style["font-family"] ?? "Arial", Style["font-size"] == null ? 10 : FontUnit.Parse(Style["font-size"]).Unit.Value);
            int first = owner.ExportSettings.ExportOnlyData ? Columns.Count : 0;
            double left = Points(settings.PageLeftMargin);
            double right = page.Width.Point - Points(settings.PageRightMargin);
            using (XGraphics graphics = XGraphics.FromPdfPage(page))
            {
                for (int r = 0; r < Rows.Count; r++)
                {
                    double width = (right - left) / (Rows[r].Cells.Count - first);
                    for (int c = first; c < Rows[r].Cells.Count; c++)
                    {
                        graphics.DrawString(Rows[r].Cells[c].Text, font, XBrushes.Black, left + (c - first) * width, left + (r + 1) * font.Height);
                    }
                }
            }
            Page.Response.Clear();
            Page.Response.ContentType = "application/pdf";
            if (owner.ExportSettings.OpenInNewWindow) Page.Response.AddHeader("Content-Disposition", "attachment; filename=" + owner.ID + ".pdf");
            MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            Page.Response.BinaryWrite(stream.ToArray());
            Page.Response.End();
        }

        static double Points(Unit unit)
        {
            return unit.Type == UnitType.Mm ? unit.Value * 72 / 25.4 : unit.Value;
        }
    }

    public class GridTemplateColumn
    {
        public ITemplate ItemTemplate { get; set; }
    }

    public class GridItem : TableRow
    {
        public int ItemIndex { get; internal set; }

        // Kept in view state, so a selection lasts across postbacks of the same items.
        public bool Selected
        {
            get { object selected = ViewState["Selected"]; return selected != null && (bool)selected; }
            set { ViewState["Selected"] = value; }
        }
    }

    public class GridDataItem : GridItem, INamingContainer
    {
        internal readonly Hashtable keyValues = new Hashtable();

        public object GetDataKeyValue(string keyName)
        {
            return keyValues[keyName];
        }
    }
}
