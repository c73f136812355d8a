/*
 * Fetches page HTML over HTTP and collects the listing's numbered page links. GetWebPage chooses
 * between the two private GetPage overloads by splitting the URL on '?'. Both overloads return an
 * empty string and put the exception message in err instead of throwing. GetWebPageUrls takes the
 * first page's HTML and returns absolute URLs for its page links, which can then be fetched
 * through GetWebPage. Responses are decoded with Encoding.Default, not with any charset the server
 * declares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;

namespace WebParseLib
{
    public class WebPageContent
    {
        /// <summary>
        /// 获取网页的内容，根据url的格式获取(发送带参数的请求)
        /// 如果url中包含"?"则以post的形式发送请求，否则以get的形式发送
        /// </summary>
        /// <param name="url">页面的URL</param>
        /// <returns>返回的页面HTML</returns>
        public string GetWebPage(string url, out string err)
        {
            err = "";
            if (url != "")
            {
                // For "list.php?fid=12" the split gives ["list.php", "fid=12"], and "fid=12" is
                // sent as a POST body to list.php. No '?' or two or more '?' give a GET of the
                // whole URL.
                string[] p = url.Split(@"?".ToCharArray());
                if (p.GetLength(0) == 2)
                    return GetPage(p[0], p[1], out err);//POST
                else
                    return GetPage(url, out err);//GET
            }
            else return string.Empty;
        }

        /// <summary>
        /// 获取网页内容（通过POST）
        /// </summary>
        /// <param name="url">请求的URL地址</param>
        /// <param name="postData">传递的post参数</param>
        /// <returns>返回页面内容</returns>
        private string GetPage(string url, string postData, out string err)
        {
            err = "";
            Stream outstream = null;
            Stream instream = null;
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            Encoding encoding = Encoding.Default;
            // ContentLength below must be this byte count, not the character count, since
            // non-ASCII characters encode to several bytes.
            byte[] data = encoding.GetBytes(postData);

            try
            {
                // 准备请求...
                // 设置参数
                request = WebRequest.Create(url) as HttpWebRequest;
                // A fresh container per request keeps cookies across this request's redirects, but
                // nothing carries over to later calls.
                CookieContainer cookieContainer = new CookieContainer();
                request.CookieContainer = cookieContainer;

                request.AllowAutoRedirect = true;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                // ContentLength must be set before the request stream is opened, and the body
                // written and the stream closed before GetResponse sends the request.
                outstream = request.GetRequestStream();
                outstream.Write(data, 0, data.Length);
                outstream.Close();

                //发送请求并获取相应回应数据

                response = request.GetResponse() as HttpWebResponse;

                //直到request.GetResponse()程序才开始向目标网页发送Post请求

                instream = response.GetResponseStream();

                sr = new System.IO.StreamReader(instream, encoding);
                //返回结果网页（html）代码

                string content = sr.ReadToEnd();

                err = string.Empty;
                return content;
            }
            catch (Exception ex)
            {
                // Any failure, including the WebException that GetResponse throws for an error
                // status, ends here with an empty result.
                err = ex.Message;
                return string.Empty;
            }
            finally
            {
                // Closing the reader also closes the response stream it wraps; closing the
                // response releases the connection.
                if (sr != null) sr.Close();
                if (response != null) response.Close();
            }

        }


        /// <summary>
        /// 获取网页内容（通过GET）
        /// </summary>
        /// <param name="url">请求的URL地址</param>
        /// <returns>返回页面内容</returns>
        private string GetPage(string url, out string err)
        {
            err = "";
            Stream instream = null;
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            Encoding encoding = Encoding.Default;

            try
            {
                // 准备请求...
                // 设置参数
                request = WebRequest.Create(url) as HttpWebRequest;
                // Same setup as the POST overload but with the default GET method and no body.
                CookieContainer cookieContainer = new CookieContainer();
                request.CookieContainer = cookieContainer;

                request.AllowAutoRedirect = true;

                //发送请求并获取相应回应数据

                response = request.GetResponse() as HttpWebResponse;

                instream = response.GetResponseStream();

                sr = new System.IO.StreamReader(instream, encoding);
                //返回结果网页（html）代码

                string content = sr.ReadToEnd();

                err = string.Empty;
                return content;
            }
            catch (Exception ex)
            {
                // An empty string with a non-empty err is the only failure signal callers get.
                err = ex.Message;
                return string.Empty;
            }
            finally
            {
                if (sr != null) sr.Close();
                if (response != null) response.Close();
            }

        }

        /// <summary>
        /// 获取网站列表中所有分页的网页。
        /// </summary>
        /// <param name="page">第一页的网页内容.</param>
        /// <returns>所有网页连接的字符串.</returns>
        public List<string> GetWebPageUrls(string page)
        {
            // The pagination hrefs are relative, so this base is prefixed.
            string webUrl = "http://www.kenshuw.com/";
            List<string> list = new List<string>();
            MatchCollection ms = Regexes.Regex_a_2.Matches(page);
            if (ms != null && ms.Count > 0)
                foreach (Match m in ms)
                {
                    Match match_brackets = Regexes.Regex_Brackets.Match(m.Value);
                    // Only anchors whose text is a single digit 1 through 9 are kept, so links
                    // such as "10" or text labels are skipped.
                    if (match_brackets != null && match_brackets.Value.Length == 1 && Regexes.Regex_Number.IsMatch(match_brackets.Value))
                    {
                        Match match_quotes_2 = Regexes.Regex_Quotes_2.Match(m.Value);
                        // The href is taken from HTML source, where '&' is written "&amp;", so it
                        // is decoded before use.
                        string url = webUrl + match_quotes_2.Value.Replace("&amp;", "&");
                        // A page linked more than once yields one entry, in order of first
                        // appearance.
                        if (!list.Contains(url)) list.Add(url);
                    }
                }

            return list;
        }
    }
}
