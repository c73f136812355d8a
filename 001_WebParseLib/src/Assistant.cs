/*
 * Loads a watch list of names, and optionally the listing address, from booklist.txt in the
 * application base directory the first time the class is touched. It then writes each day's HTML
 * report and an index page into that same directory. The static constructor fills the list before
 * any member can be read, so an unreadable file surfaces on first use as a type initialization
 * failure rather than at a later call. CreateHtml writes the dated page and then rebuilds
 * index.htm from the .htm files present, so the index includes the report just written. Format_tr
 * and Format_a build the rows and links that both pages use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WebParseLib
{
    public class Assistant
    {
        private static List<string> novelList;
        /// <summary>
        /// Default listing address, replaced when booklist.txt contains a line starting with "##".
        /// </summary>
        private static string kenshuUrl = "http://www.kenshuw.com/forumdisplay.php?fid=12";
        private static string FilePath = AppDomain.CurrentDomain.BaseDirectory;
        static Assistant()
        {
            novelList = new List<string>();
            Initial();
        }
        //初始化数据，此时为读取要关注的小说名称列表
        private static void Initial()
        {
            try
            {
                using (StreamReader sr = new StreamReader(FilePath + "\\booklist.txt", Encoding.Default))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // The "##" test must come before the "#" test, because every "##" line
                        // also starts with "#" and would otherwise be skipped as a comment; blank
                        // lines are ignored.
                        if (line.Trim() == "")
                        { }
                        else if (line.StartsWith("##"))
                        {
                            // TrimStart with a char array strips every leading '#', so "### abc"
                            // and "## abc" both yield "abc" after the final Trim.
                            kenshuUrl = line.TrimStart("##".ToCharArray()).Trim();
                        }
                        else if (line.StartsWith("#")) { }
                        else
                        {
                            // Duplicates are kept, so a name listed twice is searched twice by
                            // GetPageUpdatedText and its matches appear twice in the report.
                            novelList.Add(line.Trim());
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Only the inner message survives; the original exception type and stack are
                // dropped.
                throw new Exception("读取配置文件出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 要关注的小说名称列表
        /// </summary>
        public static List<string> NovelList { get { return novelList; } }

        public static string KenshuUrl { get { return kenshuUrl; } }

        /// <summary>
        /// Depends only on the current date, so a second run on the same day overwrites that day's
        /// report.
        /// </summary>
        public static string TodayFileName { get { return DateTime.Today.ToString("yyyy-MM-dd") + ".htm"; } }

        /// <summary>
        /// 格式化html表格行内容
        /// </summary>
        public static string Format_tr(int index, string text) { return string.Format("<tr><td style=\"font-size:10pt; font-weight: normal; width:20px\">{0}</td><td>{1}</td></tr>", index, text); }


        /// <summary>
        /// 格式化html连接内容
        /// </summary>
        public static string Format_a(string url, string text) { return string.Format("<a href=\"{0}\" style=\"font-size:10pt; font-weight: normal\" target=\"_blank\">{1}</a>", url, text); }


        /// <summary>
        /// 创建html文档
        /// </summary>
        /// <param name="bodyText">html文档的main内容（即表格的行列）</param>
        public static void CreateHtml(string bodyText)
        {
            string fileName = TodayFileName;
            string title = "啃书 " + DateTime.Today.ToShortDateString();
            // The false argument truncates any existing file instead of appending.
            using (StreamWriter sw = new StreamWriter(FilePath + "\\" + fileName, false, Encoding.Default))
            {
                sw.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\">");
                sw.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
                sw.WriteLine("<head>");
                sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\" />");
                sw.WriteLine("<title>");
                sw.WriteLine(title);
                sw.WriteLine("</title>");
                sw.WriteLine("</head>");
                sw.WriteLine("<body>");
                sw.WriteLine("<table cellspacing=\"1px\" cellpadding=\"5px\">");
                sw.WriteLine(bodyText);
                sw.WriteLine("</table>");
                sw.WriteLine("</body>");
                sw.WriteLine("</html>");
            }
            // Runs after the daily file is closed, so the new report is already on disk and gets
            // listed.
            CreateIndexHtml();//并同时创建目录文档
        }

        /// <summary>
        /// 创建目录文档（index.htm）
        /// </summary>
        private static void CreateIndexHtml()
        {
            // GetFiles returns full paths, so each index link's href and its text are both the
            // absolute local path; the order follows the file system, not the date.
            string[] filesName = Directory.GetFiles(FilePath, "*.htm");
            string fileName = "index.htm";
            string title = "更新目录";
            using (StreamWriter sw = new StreamWriter(FilePath + "\\" + fileName, false, Encoding.Default))
            {
                sw.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\">");
                sw.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
                sw.WriteLine("<head>");
                sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\" />");
                sw.WriteLine("<title>");
                sw.WriteLine(title);
                sw.WriteLine("</title>");
                sw.WriteLine("</head>");
                sw.WriteLine("<body>");
                sw.WriteLine("<table cellspacing=\"1px\" cellpadding=\"5px\">");
                int index = 0;
                foreach (string file in filesName)
                {
                    // Any file whose name merely ends in "index.htm" is skipped too, for example
                    // "oldindex.htm".
                    if (file.EndsWith("index.htm")) continue;  //目录文档不显示出来
                    // Numbering counts only listed files and starts at 1.
                    index++;
                    sw.WriteLine(Format_tr(index, Format_a(file, file)));
                }
                sw.WriteLine("</table>");
                sw.WriteLine("</body>");
                sw.WriteLine("</html>");
            }
        }
    }
}
