/*
 * Supplies the patterns that pull anchors, quoted href values and anchor text out of listing HTML.
 * Each property builds a new Regex with RegexOptions.Compiled every time it is read, so callers
 * reading them inside loops pay compilation on every iteration. The lookbehind and lookahead
 * patterns return only the text between the delimiters, never the delimiters themselves.
 */
using System.Text.RegularExpressions;

namespace WebParseLib
{
    /// <summary>
    /// The lazy .+? quantifiers stop at the first closing delimiter, so Regex_Brackets yields the
    /// text up to the first '&lt;' after a '&gt;'. GetRegex escapes the name so characters such as
    /// '|' or '(' match literally, and its trailing ".+?&lt;/a&gt;" requires at least one character
    /// between the name and the closing tag. Regex_Number matches a single digit 1 through 9, never
    /// 0.
    /// </summary>
    public class Regexes
    {
        /// <summary>
        /// 1-9的数字正则表达式
        /// </summary>
        public static Regex Regex_Number { get { return new Regex("[1-9]{1}", RegexOptions.Compiled); } }

        /// <summary>
        /// 匹配全部a标签内容
        /// </summary>
        public static Regex Regex_a { get { return new Regex("<a.+?</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled); } }
        /// <summary>
        /// 匹配双引号中间的内容
        /// </summary>
        public static Regex Regex_Quotes { get { return new Regex("(?<=\").+?(?=\")", RegexOptions.Compiled); } }
        /// <summary>
        /// 匹配大于号小于号中间的内容
        /// </summary>
        public static Regex Regex_Brackets { get { return new Regex("(?<=>).+?(?=<)", RegexOptions.Compiled); } }
        /// <summary>
        /// 匹配小说更新列表a标签
        /// </summary>
        public static Regex Regex_a_1 { get { return new Regex("<a href=\"viewthread.php.+?</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled); } }
        /// <summary>
        /// 匹配引号里面viewthread开头的内容
        /// </summary>
        public static Regex Regex_Quotes_1 { get { return new Regex("(?<=\")viewthread.php.+?(?=\")", RegexOptions.Compiled); } }
        /// <summary>
        /// 匹配引号里面style=开头的内容
        /// </summary>
        public static Regex Regex_Quotes_3 { get { return new Regex("(?<=\")style=.+?(?=\")", RegexOptions.Compiled); } }


        /// <summary>
        /// 匹配网站连接a标签（匹配分页）
        /// </summary>
        public static Regex Regex_a_2 { get { return new Regex("<a href=\"forumdisplay.php\\?fid=12&amp;page.+?</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled); } }
        /// <summary>
        /// 匹配引号里面的内容（匹配分页）
        /// </summary>
        public static Regex Regex_Quotes_2 { get { return new Regex("(?<=\")forumdisplay.php.+?(?=\")", RegexOptions.Compiled); } }

        /// <summary>
        /// 匹配小说更新列表中目标小说名称的a标签
        /// </summary>
        public static Regex GetRegex(string novelName) { return new Regex("<a href=\"viewthread.php.+?>" + Regex.Escape(novelName) + ".+?</a>", RegexOptions.IgnoreCase | RegexOptions.Compiled); }
    }
}
