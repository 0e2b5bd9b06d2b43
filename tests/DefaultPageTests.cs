// Drives the page that ./start serves over HTTP, as a browser does: one session per Browser, and
// each postback sends back the form's hidden fields and ticked boxes.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using UglyToad.PdfPig;
using Xunit;

public class DefaultPageTests
{
    class Browser
    {
        readonly HttpClient client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/Default.aspx") };
        public string Html;

        public Browser()
        {
            Get();
        }

        public string[] Rows => Regex.Matches(Html, "<td>(Row-\\d+)</td>").Select(m => m.Groups[1].Value).ToArray();
        public string[] Ticked => Regex.Matches(Html, "name=\"([^\"]+)\" checked=\"checked\"").Select(m => m.Groups[1].Value).ToArray();
        public int PageLinks => Regex.Matches(Html, "__doPostBack\\('RadGrid1'").Count;

        public void Get()
        {
            Html = client.GetStringAsync("").Result;
        }

        public HttpResponseMessage Post(string target, string argument = "", string button = null)
        {
            var form = Regex.Matches(Html, "type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            foreach (string box in Ticked) form[box] = "on";
            form["__EVENTTARGET"] = target;
            form["__EVENTARGUMENT"] = argument;
            if (button != null) form[button] = button;
            HttpResponseMessage response = client.PostAsync("", new FormUrlEncodedContent(form)).Result;
            Html = response.Content.ReadAsStringAsync().Result;
            return response;
        }

        // Ticks, or with on false unticks, the box of the item-th row on the page, which posts back
        // on its own.
        public void Tick(int item, bool on = true)
        {
            string box = "RadGrid1$Item" + item + "$chkBox1";
            Html = Html.Replace("name=\"" + box + "\" checked=\"checked\"", "name=\"" + box + "\"");
            if (on) Html = Html.Replace("name=\"" + box + "\"", "name=\"" + box + "\" checked=\"checked\"");
            Post(box);
        }
    }

    [Fact]
    public void PagerMovesThroughFourPages()
    {
        Browser browser = new Browser();
        Assert.Equal(new[] { "Row-1", "Row-2", "Row-3" }, browser.Rows);
        Assert.Contains("<td>Row-3 Col-4</td>", browser.Html);
        Assert.Equal(4, browser.PageLinks);
        browser.Post("RadGrid1", "3");
        Assert.Equal(new[] { "Row-10" }, browser.Rows);
    }

    [Fact]
    public void TicksAreKeptPerPageUntilANewVisit()
    {
        Browser browser = new Browser();
        browser.Tick(0);
        browser.Tick(2);
        browser.Post("RadGrid1", "1");
        Assert.Empty(browser.Ticked);
        browser.Tick(1);
        browser.Post("RadGrid1", "0");
        // Row-1 and Row-3 are ticked again, Row-2 is not.
        Assert.Equal(new[] { "RadGrid1$Item0$chkBox1", "RadGrid1$Item2$chkBox1" }, browser.Ticked);
        // Unticked boxes stay unticked, and a page with all its ticks removed comes back with none.
        browser.Tick(2, false);
        Assert.Equal(new[] { "RadGrid1$Item0$chkBox1" }, browser.Ticked);
        browser.Tick(0, false);
        browser.Post("RadGrid1", "1");
        browser.Post("RadGrid1", "0");
        Assert.Empty(browser.Ticked);
        browser.Get();
        Assert.Empty(browser.Ticked);
    }

    [Fact]
    public void FilterShowsOnlyTheTickedRowsOfEveryPage()
    {
        Browser browser = new Browser();
        browser.Tick(1);
        browser.Post("RadGrid1", "1");
        browser.Tick(1);
        browser.Post("", button: "btnFilter");
        Assert.Equal(new[] { "Row-2", "Row-5" }, browser.Rows);
        browser.Post("", button: "btnFilter");
        Assert.Equal(new[] { "Row-2", "Row-5" }, browser.Rows);
        // A new visit drops the filter. With nothing ticked there is nothing to filter by, all ten
        // rows stay, and ticks are still kept per page.
        browser.Get();
        browser.Post("", button: "btnFilter");
        Assert.Equal(new[] { "Row-1", "Row-2", "Row-3" }, browser.Rows);
        Assert.Equal(4, browser.PageLinks);
        browser.Tick(0);
        browser.Post("RadGrid1", "1");
        browser.Post("RadGrid1", "0");
        Assert.Equal(new[] { "RadGrid1$Item0$chkBox1" }, browser.Ticked);
    }

    [Fact]
    public void ExportSendsTheShownRowsAsALandscapeA4Pdf()
    {
        Browser browser = new Browser();
        browser.Post("RadGrid1", "1");
        HttpResponseMessage response = browser.Post("", button: "btnExportPdf");
        Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
        Assert.Equal("attachment", response.Content.Headers.ContentDisposition.DispositionType);
        Assert.DoesNotContain("<html", browser.Html);
        using (PdfDocument pdf = PdfDocument.Open(response.Content.ReadAsByteArrayAsync().Result))
        {
            Assert.Equal(1, pdf.NumberOfPages);
            UglyToad.PdfPig.Content.Page page = pdf.GetPage(1);
            Assert.Equal(842, page.Width, 0);
            Assert.Equal(595, page.Height, 0);
            foreach (string text in new[] { "ID", "Col4", "Row-4", "Row-5", "Row-6 Col-4" }) Assert.Contains(text, page.Text);
            Assert.DoesNotContain("Row-1", page.Text);
        }
    }
}
