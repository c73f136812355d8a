/*
 * Scans one page of listing HTML for thread links whose visible titles match the watch list. It
 * produces numbered HTML rows for the daily report and a plain-text copy of the same entries. The
 * page is fixed by the constructor, and both public methods rebuild updatedText and end by calling
 * Assistant.CreateHtml, so each call rewrites today's report and the index. GetPageUpdatedLinks
 * tests every thread link against the list by whole title or first space-separated word.
 * GetPageUpdatedText instead runs one prefix pattern per watched name. The two property getters
 * run GetPageUpdatedText lazily.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace WebParseLib
{
    public class PageParse
    {
        private StringBuilder updatedText;
        private String page = "";
        /// <summary>
        /// Prefixed to the relative viewthread.php hrefs to make clickable absolute links.
        /// </summary>
        private readonly string kenshuURL = "http://www.kenshuw.com/";

        public PageParse(string page)
        {
            this.page = page;
        }


        /// <summary>
        /// 更新文档的名称
        /// </summary>
        string updatedFileName = "";
        /// <summary>
        /// Reading this can write files, because GetPageUpdatedText calls CreateHtml;
        /// GetPageUpdatedLinks never sets the name, so the first read after it still triggers a
        /// full GetPageUpdatedText run.
        /// </summary>
        public string UpdatedFileName { get { if (updatedFileName == "") GetPageUpdatedText(); return updatedFileName; } }

        /// <summary>
        /// 更新列表，此部分用于展示的
        /// </summary>
        public string UpdatedLinksText { get { if (updatedText == null) GetPageUpdatedText(); return updatedText == null ? "" : updatedText.ToString(); } }



        /// <summary>
        /// 获取关注列表中小说的连接
        /// </summary>
        public void GetPageUpdatedLinks()
        {
            StringBuilder html = new StringBuilder();//展示的
            updatedText = new StringBuilder();//发布的

            // Collects every anchor whose href starts with viewthread.php, in page order.
            MatchCollection ms = Regexes.Regex_a_1.Matches(page);

            //如果汇总的列表有符合正则表达式的匹配结果则执行下面几行，否则为空
            int count = 0;
            if (ms != null && ms.Count > 0)
                foreach (Match m in ms)
                {
                    Match match_brackets = Regexes.Regex_Brackets.Match(m.Value);
                    // The title must be longer than two characters; it is the text between the
                    // anchor's first '>' and the next '<'.
                    if (match_brackets != null && match_brackets.Value.Length > 2)
                        if (NeedList(match_brackets.Value))
                        {
                            // The same count numbers both the HTML row and the text line, so the
                            // two outputs stay aligned.
                            count++;
                            Match match_quotes_1 = Regexes.Regex_Quotes_1.Match(m.Value);
                            html.AppendLine(Assistant.Format_tr(count, Assistant.Format_a(kenshuURL + match_quotes_1.Value, match_brackets.Value)));
                            updatedText.AppendLine(count + " " + match_brackets.Value + " " + kenshuURL + match_quotes_1.Value);
                        }
                }


            // Written even when nothing matched, giving a report with an empty table.
            Assistant.CreateHtml(html.ToString());
        }


        /// <summary>
        /// 判断新书名称是否在关注列表当中
        /// </summary>
        /// <param name="novelName">新书名称</param>
        /// <returns>新书名称是否在关注列表当中</returns>
        private bool NeedList(string novelName)
        {
            string[] strs;
            // Contains is an exact, case-sensitive comparison. For a title "AB CD", Split gives
            // ["AB", "CD"], and only "AB" is looked up.
            if (novelName != "")
            {
                //“循环书海|张小强的 全职业现实 ”之类带有空格的，需要拆分
                strs = novelName.Split(" ".ToCharArray());

                if (strs.GetLength(0) > 1)
                {
                    if (Assistant.NovelList.Contains(strs[0])) return true;
                }
                else
                {
                    if (Assistant.NovelList.Contains(novelName)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 根据目标小说的名称获取更新列表里面的小说简要信息
        /// </summary>
        public void GetPageUpdatedText()
        {
            StringBuilder html = new StringBuilder();//展示的
            // Set before the list check, so the file name is known even when nothing is searched.
            updatedFileName = Assistant.TodayFileName;
            // With an empty list, updatedText keeps its previous value, possibly null. In that
            // case UpdatedLinksText reruns this method, and rewrites the files, on every read.
            if (Assistant.NovelList.Count > 0)
            {
                updatedText = new StringBuilder();//发布的
                int index = 0;
                foreach (string novelName in Assistant.NovelList)
                {
                    // One pattern per watched name; a thread whose title matches two names is
                    // listed twice.
                    Regex regex = Regexes.GetRegex(novelName);//html网页里面的小说名称
                    MatchCollection ms = regex.Matches(page);

                    if (ms != null && ms.Count > 0)
                        foreach (Match m in ms)
                        {
                            Match match_brackets = Regexes.Regex_Brackets.Match(m.Value);

                            //避免有些小说名称的字数少于表格=如“十万” 表格上的“十万个冷笑话（已大结局）”）
                            if (match_brackets != null && match_brackets.Value.Length >= novelName.Length)
                            {
                                index++;
                                Match match_quotes_1 = Regexes.Regex_Quotes_1.Match(m.Value);
                                html.AppendLine(Assistant.Format_tr(index, Assistant.Format_a(kenshuURL + match_quotes_1.Value, match_brackets.Value)));
                                updatedText.AppendLine(index + " " + match_brackets.Value + " " + kenshuURL + match_quotes_1.Value);
                            }
                        }

                }


            }

            Assistant.CreateHtml(html.ToString());
        }
    }
}
