/*
 * Looks up display text in two string tables that TableManager supplies: the game table for
 * Get_Text and the resource table for Get_ResText. Either table is fetched again whenever it is
 * found null or empty. Both lookups go through checkContent, which lowercases the key, falls back
 * to the key itself and fills {0}, {1} placeholders; the caller then turns literal "\n" sequences
 * into newlines. Get_Text also passes the result through StringProcess, where SetColor and the
 * recursive SetColorLoop turn "#<number> … #" markers into Unity <color> tags from the colour
 * table, tracking open markers as a stack of StringPos spans. One shared instance is reached
 * through ins().
 */
using UnityEngine;
using System.Collections.Generic;
using Localization_Col = System.Collections.Generic.Dictionary<string, string>;

public class Localization
{
    /// <summary>
    /// Created with the class and returned by ins(); the two string tables are static fields, so
    /// they are shared no matter which instance reads them.
    /// </summary>
    private static Localization pIns = new Localization();

    /// <summary>
    /// Value held by LanguageSetting; the lookups in this class do not consult it when choosing
    /// text.
    /// </summary>
    string _language = "zho";

    /// <summary>
    /// Game text table, key to text. The Content property refetches it from TableManager whenever
    /// it is null or empty.
    /// </summary>
    private static Dictionary<string, string> _content = new Dictionary<string, string>();
    /// <summary>
    /// Resource text table, read by Get_ResText through ResContent, which refetches it under the
    /// same rule.
    /// </summary>
    private static Dictionary<string, string> _resContent = new Dictionary<string, string>();
    /// <summary>
    /// Span of one opening colour marker in the text being processed. StartPos is the index of its
    /// '#', and Length covers the '#' plus its digits, so "#12" at index 4 gives StartPos 4, Length
    /// 3 and LastPos 7.
    /// </summary>
    public struct StringPos
    {
        public StringPos(int startIndex, int length) { StartPos = startIndex; Length = length;}
        public int Length { get; private set; }
        public int StartPos;
        public int LastPos { get { return StartPos + Length; } }
        /// <summary>
        /// Returns the marked substring. It returns empty when StartPos is -1, or when the span
        /// lies outside content, in which case the exception is logged.
        /// </summary>
        public string GetString(string content)
        {
            try
            {
                if (StartPos != -1)
                    return content.Substring(StartPos, Length);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Get single instantiates of the <see cref="Localization"/> class.
    /// </summary>
    /// <returns>The instance.</returns>
    public static Localization ins()
    {
        return pIns;
    }

    /// <summary>
    /// Gets or sets language_s.
    /// </summary>
    /// <value>The language_s.</value>
    public string LanguageSetting
    {
        get
        {
            return _language;
        }
        set
        {
            if (_language != value)
            {
                _language = value;
            }
        }
    }


    /// <summary>
    /// Replaces the resource table at once, whereas ResContent only refetches when it finds the
    /// table empty.
    /// </summary>
    public void LoadLocalText()
    {
        _resContent = TableManager.ins().get_ResLocalization_Content();
    }

    /// <summary>
    /// Load Text from resource localization table
    /// </summary>
    /// <param name="key">talbe ID</param>
    /// <returns>Content</returns>
    public string Get_ResText(string key, params string[] param)
    {
        // Unlike Get_Text, this path handles only placeholders and "\n"; colour markers are left
        // in the returned text.
        string str = checkContent(ResContent, key, param);
        return str.Replace("\\n", "\n");
    }

    /// <summary>
    /// Count consecutive keys starting from key + start
    /// </summary>
    /// <param name="key">key prefix</param>
    /// <returns>Count</returns>
    public int SeriesCount(string key, int start = 1)
    {
        // Stops at the first gap. With keys tip1, tip2 and tip4 and start 1, the count is 2. The
        // key is used as given, not lowercased as checkContent does.
        int count = 0;
        int startNum = start;
        while (Content.ContainsKey(key + startNum))
        {
            startNum++;
            count++;
        }
        return count;
    }

    /// <summary>
    /// Replaces the game table at once; otherwise Content reloads it only when it is empty.
    /// </summary>
    public void LoadText()
    {
        _content = TableManager.ins().get_Localization_Content();
    }

    /// <summary>
    /// Load Text from localization table
    /// </summary>
    /// <param name="key">talbe ID</param>
    /// <returns>Content</returns>
    public string Get_Text(string key, params string[] param)
    {
        string str = checkContent(Content, key, param);
        return StringProcess(str);
    }

    /// <summary>
    /// Shared lookup for both tables. The value is fetched with the lowercased key. When that value
    /// is missing or empty, an entry that exists under the key exactly as given yields an empty
    /// string; anything else returns the key itself, so untranslated keys appear on screen as
    /// written.
    /// </summary>
    private string checkContent(Dictionary<string, string> Content, string key, params string[] param)
    {
        string returnStr;
        // A null key throws here, from ToLower.
        Content.TryGetValue(key.ToLower(), out returnStr);
        if (string.IsNullOrEmpty(returnStr))
        {
            //参数为null和没找到的可能相同
            if (Content.ContainsKey(key))
            {
                return string.Empty;
            }
            return key;
        }
        if (param.Length > 0)
        {
            for (int i = 0; i < param.Length; i++)
            {
                // Placeholders are replaced in index order, so "{0} of {1}" with ("3", "5") gives
                // "3 of 5". Text inserted for an earlier placeholder is itself searched for the
                // later ones.
                returnStr = returnStr.Replace("{" + i + "}", param[i]);
            }
        }
        return returnStr;
    }


    /// <summary>
    /// Colour problems are only logged. The text is returned with whatever SetColor managed to
    /// rewrite or strip.
    /// </summary>
    public string StringProcess(string content)
    {
        content = content.Replace("\\n", "\n");

        if (!SetColor(ref content))
            Debug.LogError("Color Change Error.");

        return content;
    }

    /// <summary>
    /// 读取资源用内容获取
    /// 1.在有网络的情况下
    /// 2.本地数据库没有读入
    /// </summary>
    private Dictionary<string, string> ResContent
    {
        get
        {
            // An empty table counts as not loaded, so a table that really is empty is fetched
            // again on every access.
            if (_resContent == null || _resContent.Count == 0)
            {
                _resContent = TableManager.ins().get_ResLocalization_Content();
            }
            return _resContent;
        }
    }

    /// <summary>
    /// Colour table keyed by the marker text itself, '#' plus its digits as written, so "#3" and
    /// "#03" are separate entries. The "code" field of each entry is written into the tag followed
    /// by "ff".
    /// </summary>
    Dictionary<string, Localization_Col> color;

    /// <summary>
    /// 游戏内容文字使用的内容获取
    /// </summary>
    private Dictionary<string, string> Content
    {
        get
        {
            if (_content == null || _content.Count == 0)
            {
                _content = TableManager.ins().get_Localization_Content();
            }
            return _content;
        }
    }

    /// <summary>
    /// Loads the colour table on first use, then scans from the start with no open markers. The
    /// result is false if any marker was unmatched or named an unknown colour.
    /// </summary>
    public bool SetColor(ref string content)
    {
        if (color == null)
            color = TableManager.ins().get_Color();

        int startIndex = 0;
        return SetColorLoop(ref content, ref startIndex, new List<StringPos>());
    }

    /// <summary>
    /// An opener is '#' followed by digits, and a bare '#' closes the most recent open one. Each
    /// opener pushes a StringPos and recurses, so its closer is handled one level deeper, which
    /// rewrites the span and returns; nesting therefore resolves inside out. Example with code C:
    /// "#3 Hi# there" becomes "&lt;color=Cff&gt;Hi&lt;/color&gt; there".
    /// </summary>
    bool SetColorLoop(ref string content, ref int startIndex, List<StringPos> list)
    {
        bool returnValue = true;
        int pos;
        // startIndex may equal content.Length but must not pass it, because IndexOf throws for a
        // start beyond the end.
        while (startIndex <= content.Length && (pos = content.IndexOf("#", startIndex)) != -1)
        {
            string str = GetNumber(content, pos + 1);
            if (!string.IsNullOrEmpty(str))
            {
                list.Add(new StringPos(pos, 1 + str.Length));
                // Scanning resumes after the digits, so the marker's own '#' is not found again.
                startIndex = list[list.Count - 1].LastPos;
                returnValue &= SetColorLoop(ref content, ref startIndex, list);
            }
            else
            {
                // The closer always belongs to the last opener in the list, since inner spans
                // close before outer ones.
                int lastPos = list.Count - 1;
                if (lastPos >= 0)
                {
                   
                    string colorKey;
                    colorKey = list[lastPos].GetString(content);
                    returnValue = color.ContainsKey(colorKey);
                    if (returnValue)
                    {
                        int lastWord;
                        lastWord = list[lastPos].LastPos;
                        // One space directly after the digits is kept out of the coloured text, so
                        // "#3 Hi#" colours "Hi" rather than " Hi".
                        if (content.Substring(list[lastPos].LastPos, 1) == " ")
                        {
                            lastWord = list[lastPos].LastPos + 1;
                        }
                        // Openers earlier in the list start before this marker, so their indices
                        // stay valid after this rewrite.
                        content = content.Substring(0, list[lastPos].StartPos) +
                                    "<color=" + color[colorKey]["code"] + "ff>" +
                                    content.Substring(lastWord, pos - lastWord) +
                                    "</color>" + content.Substring(pos + 1);
                        // The scan resumes just past "</color>": the marker start, plus the
                        // opening tag (7 + code length + 3), the coloured text and the
                        // 8-character closing tag.
                        startIndex = list[lastPos].StartPos + 18 + color[colorKey]["code"].Length + pos - lastWord;
                    }
                    else
                    {
                        Debug.LogError("Not Find 「" + colorKey + "」Color ID.");
                        int lastWord;
                        lastWord = list[lastPos].LastPos;
                        if (content.Substring(list[lastPos].LastPos, 1) == " ")
                        {
                            lastWord = list[lastPos].LastPos + 1;
                        }
                        // Unknown colour: the marker and the closing '#' are removed, and the text
                        // between them is kept unchanged.
                        content = content.Substring(0, list[lastPos].StartPos) +
                            content.Substring(list[lastPos].LastPos, pos - list[lastPos].LastPos) +
                            content.Substring(pos + 1);
                        // The text after the removed '#' now begins at pos minus the marker
                        // length; scanning resumes one character before that.
                        startIndex = pos - list[lastPos].Length - 1;
                    }

                    // Popping before returning keeps the list in step with the recursion depth, so
                    // the caller's next bare '#' closes its own marker.
                    list.RemoveAt(lastPos);
                    return returnValue;
                }
                else
                {
                    // A bare '#' with no open marker is deleted and reported.
                    Debug.LogError("Color Wrapping Is Not Correct.");
                    content = content.Substring(0, pos) + content.Substring(pos + 1);
                    startIndex = pos - 1;
                    return false;
                }
            }
        }
        // Markers still open when no '#' remains are stripped along with one following space.
        // Going from last to first keeps each earlier StartPos correct, because only text after it
        // is cut.
        if (list.Count > 0)
        {
            Debug.LogError("Color Wrapping Is Not Correct.");
            returnValue = false;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                int lastWord;
                lastWord = list[i].LastPos;
                // The length check covers a marker at the very end of the text, where no character
                // follows it.
                if (list[i].LastPos < content.Length && content.Substring(list[i].LastPos, 1) == " ")
                {
                    lastWord = list[i].LastPos + 1;
                }
                content = content.Substring(0, list[i].StartPos) + content.Substring(lastWord);
                list.RemoveAt(i);
            }
        }
        return returnValue;
    }


    /// <summary>
    /// Returns the run of numeric characters starting at startIndex, or empty when there is none or
    /// startIndex is at the end. char.IsNumber also accepts non-ASCII numerals.
    /// </summary>
    string GetNumber(string content, int startIndex)
    {
        int i = startIndex;
        for (; i < content.Length; i++)
        {
            char c = System.Convert.ToChar(content.Substring(i, 1));
            if (!char.IsNumber(c))
                break;
        }
        return content.Substring(startIndex, i - startIndex);
    }


    /// <summary>
    /// Loads the colour table now instead of waiting for SetColor's first call.
    /// </summary>
    void LoadColorSetting()
    {
        color = TableManager.ins().get_Color();
    }

    /// <summary>
    /// Name of the system language that Unity detects, as its enum value name such as "English"; it
    /// is independent of LanguageSetting.
    /// </summary>
    public string SystemLanguage()
    {
        return Application.systemLanguage.ToString();
    }
}
