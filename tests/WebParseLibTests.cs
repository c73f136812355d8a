/*
 * WebParseLib's jobs as a caller runs them. The watch list is the shipped booklist.txt
 * (青云志异, 长河落日), copied beside the tests by the build.
 */
using System;
using System.IO;
using WebParseLib;
using Xunit;

namespace ScanWebUpdated.Tests
{
    public class WebParseLibTests : IClassFixture<Forum>
    {
        private readonly Forum forum;
        /// <summary>
        /// The library reads booklist.txt from here and writes its pages here, so every test in
        /// this class reads and overwrites the same dated page; xUnit runs the tests of one class
        /// one after another.
        /// </summary>
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string DatedPage = DateTime.Today.ToString("yyyy-MM-dd") + ".htm";

        public WebParseLibTests(Forum forum) { this.forum = forum; }

        /// <summary>
        /// Each argument supplies the thread id, the closing quote, the &gt; and the title, so
        /// "1\"&gt;A" becomes &lt;a href="viewthread.php?tid=1"&gt;A&lt;/a&gt;.
        /// </summary>
        private static string Listing(params string[] threads)
        {
            string html = "<html><body>\n";
            foreach (string thread in threads) html += "<a href=\"viewthread.php?tid=" + thread + "</a>\n";
            return html + "</body></html>";
        }

        [Fact]
        public void GetWebPagePostsWhatFollowsTheQuestionMarkElseGets()
        {
            WebPageContent web = new WebPageContent();
            string err;
            string listing = "http://127.0.0.1:" + forum.Port + "/forumdisplay.php";

            // With a query string, the stub answers with page 2, which lists tid 5 and not tid 1.
            string posted = web.GetWebPage(listing + "?fid=12&page=2", out err);
            Assert.Equal("", err);
            Assert.Contains("<a href=\"viewthread.php?tid=5\">长河落日 第十章</a>", posted);
            Assert.DoesNotContain("tid=1\"", posted);

            string got = web.GetWebPage(listing, out err);
            Assert.Equal("", err);
            Assert.Contains("<a href=\"viewthread.php?tid=1\">青云志异 第一百章</a>", got);

            // A fresh free port has nothing listening on it, so the call yields an empty page and
            // fills err.
            Assert.Equal("", web.GetWebPage("http://127.0.0.1:" + Forum.FreePort() + "/forumdisplay.php", out err));
            Assert.NotEqual("", err);
        }

        [Fact]
        public void GetWebPageUrlsTakesSingleDigitPagesOnce()
        {
            // The assertion expects the duplicate page 2, the two-digit page 10, the non-numeric
            // 下一页 link and the fid=13 link to be dropped, with &amp; turned into & and the host
            // prefixed.
            string page = "<a href=\"forumdisplay.php?fid=12&amp;page=2\">2</a>\n<a href=\"forumdisplay.php?fid=12&amp;page=3\">3</a>\n"
                + "<a href=\"forumdisplay.php?fid=12&amp;page=2\">2</a>\n<a href=\"forumdisplay.php?fid=12&amp;page=10\">10</a>\n"
                + "<a href=\"forumdisplay.php?fid=12&amp;page=4\">下一页</a>\n<a href=\"forumdisplay.php?fid=13&amp;page=5\">5</a>";
            Assert.Equal(new[] { "http://www.kenshuw.com/forumdisplay.php?fid=12&page=2", "http://www.kenshuw.com/forumdisplay.php?fid=12&page=3" },
                new WebPageContent().GetWebPageUrls(page));
        }

        [Fact]
        public void GetPageUpdatedLinksKeepsThreadsWhoseNameOrFirstWordIsWatched()
        {
            // tid 4 starts with the name but its first word is longer, and tid 6 has the name only
            // as its second word, so only 1 and 5 are kept, numbered 1 and 2.
            PageParse parse = new PageParse(Listing("1\">青云志异 第一百章", "4\">青云志异外传 第二章", "5\">长河落日", "6\">别的书 青云志异"));
            parse.GetPageUpdatedLinks();

            Assert.Equal("1 青云志异 第一百章 http://www.kenshuw.com/viewthread.php?tid=1" + Environment.NewLine
                + "2 长河落日 http://www.kenshuw.com/viewthread.php?tid=5" + Environment.NewLine, parse.UpdatedLinksText);
            string page = File.ReadAllText(Path.Combine(Dir, DatedPage));
            Assert.Contains("<tr><td style=\"font-size:10pt; font-weight: normal; width:20px\">2</td><td><a href=\"http://www.kenshuw.com/viewthread.php?tid=5\"", page);
            Assert.DoesNotContain("tid=4", page);
            Assert.DoesNotContain("tid=6", page);
        }

        [Fact]
        public void GetPageUpdatedTextFindsWatchedNamesAtTheStartOfTitles()
        {
            // Here tid 7 (青云志异番外) is kept, because the constructor alone matches names at the
            // start of titles; results follow the watch-list order, so tids 1 and 7 come before 5
            // although the listing runs 1, 2, 5, 7.
            PageParse parse = new PageParse(Listing("1\">青云志异 第一百章", "2\">无关小说 长河落日", "5\">长河落日 第十章", "7\">青云志异番外"));
            Assert.Equal("1 青云志异 第一百章 http://www.kenshuw.com/viewthread.php?tid=1" + Environment.NewLine
                + "2 青云志异番外 http://www.kenshuw.com/viewthread.php?tid=7" + Environment.NewLine
                + "3 长河落日 第十章 http://www.kenshuw.com/viewthread.php?tid=5" + Environment.NewLine, parse.UpdatedLinksText);
            Assert.Equal(DatedPage, parse.UpdatedFileName);
            Assert.Contains("tid=7", File.ReadAllText(Path.Combine(Dir, DatedPage)));

            // With no match the text is empty, yet the dated page is still rewritten, now without
            // any rows.
            PageParse none = new PageParse(Listing("2\">无关小说 第三章"));
            Assert.Equal("", none.UpdatedLinksText);
            Assert.Equal(DatedPage, none.UpdatedFileName);
            Assert.DoesNotContain("<tr>", File.ReadAllText(Path.Combine(Dir, DatedPage)));
        }

        [Fact]
        public void CreateHtmlWritesTheDatedPageAndAnIndexLinkingIt()
        {
            // The index must link to the dated page and not to itself.
            Assistant.CreateHtml("<tr><td>一行</td></tr>");

            Assert.Contains("<tr><td>一行</td></tr>", File.ReadAllText(Path.Combine(Dir, DatedPage)));
            string index = File.ReadAllText(Path.Combine(Dir, "index.htm"));
            Assert.Contains("/" + DatedPage + "\"", index);
            Assert.DoesNotContain("index.htm", index);
        }
    }
}
