/*
 * Parses CSV text assets into string tables: the first line names the columns and each later row
 * becomes a dictionary from column name to field text. Three loaders differ in how rows are keyed
 * and how values are cleaned, and a fourth reads a key/value sheet into a separate dictionary.
 * Rows from the table loaders pile up in shared fields across calls, and the getters return those
 * same collections, so callers see later loads and any edits they make. IsLoaded becomes true
 * after the first load that reaches its row loop and is never reset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CSVReader
{
    /// <summary>是否讀取完成</summary>
    private bool isLoaded = false;
    /// <summary>表格分割正則表達式</summary>
    private string SPLIT_RE = @",(?=(?:[^\""]*\""[^\""]*\"")*(?![^\""]*\""))";
    /// <summary>斷行分割正則表達式</summary>
    private string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
    /// <summary>需要去除的值 "</summary>
    private char[] TRIM_CHARS = { '\"' };
    /// <summary>索引 + 表格資料 字典  Key=索引</summary>
    private Dictionary<string, Dictionary<string, string>> dicstionaryList = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>表格資料</summary>
    private List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
    /// <summary>單行多管List</summary>
    private Dictionary<string, string> singlelist = new Dictionary<string, string>();
    /// <summary>紀錄每筆資料的Index</summary>
    private List<string> indexList = new List<string>();

    /// <summary>是否讀取完成</summary>
    public bool IsLoaded()
    {
        return this.isLoaded;
    }

    /// <summary>依條目索引讀入表格資料</summary>
    public void ReadAllTable(string file)
    {
        // 讀取表格檔案並切分出行數
        TextAsset content = AssetLoader.ins().LoadData(file);
        string source = content.text;

        if (source == null)
        {
            ErrorLog.ins().PrintCommand(ErrorLog.Result.FileNull);
            return;
        }

        string[] lines = Regex.Split(source, LINE_SPLIT_RE);

        // A file holding only a header, or nothing, returns here without setting isLoaded.
        if (lines.Length <= 1)
        {
            return;
        }
        // -----------------------------------------------

        string[] header = Regex.Split(lines[0], SPLIT_RE);      // 切出第1行(欄位標題)

        // 從第2行(資料內容)開始切
        // 將切出來的每行再切出：欄位值
        for (int i = 1; i < lines.Length; i++)
        {
            string[] fields = Regex.Split(lines[i], SPLIT_RE);  // 做切行的正規化
            // An empty first field skips the row even when other fields hold data, so every stored
            // row has a non-empty first column.
            if (fields.Length == 0 || fields[0] == string.Empty)
                continue;                                       // 跳過空行

            string index = string.Empty;
            Dictionary<string, string> o = new Dictionary<string, string>();
            // Fields beyond the header count are dropped, and headers beyond the field count get
            // no entry, so a short row lacks those keys rather than holding empty values. Values
            // keep any surrounding quotes and backslashes here, unlike in the other two loaders.
            for (var j = 0; j < header.Length && j < fields.Length; j++)
            {
                string v = fields[j];
                string f = v;
                o[header[j]] = f;           // 將欄位名跟欄位值對應
                if (j == 0)
                    index = f;
            }
            // The three collections grow in step, so indexList[n] is the key of list[n] and of its
            // dictionary entry.
            indexList.Add(index);           // 紀錄每個索引
            list.Add(o);                    // 紀錄資料
            dicstionaryList.Add(index, o);  // 字典：索引 + 表格資料 
        }

        isLoaded = true;
    }

    /// <summary>依兩個條目索引讀入表格資料</summary>
    public void ReadAllTableWithTwoIndex(string file)
    {
        // 讀取表格檔案並切分出行數
        TextAsset content = AssetLoader.ins().LoadData(file);
        string source = content.text;

        if (source == null)
        {
            ErrorLog.ins().PrintCommand(ErrorLog.Result.FileNull);
            return;
        }

        string[] lines = Regex.Split(source, LINE_SPLIT_RE);

        if (lines.Length <= 1)
            return;
        // -----------------------------------------------

        string[] header = Regex.Split(lines[0], SPLIT_RE);      // 切出第1行(欄位標題)

        for (int i = 1; i < lines.Length; i++)                  // 從第2行(資料內容)開始切
        {
            string[] fields = Regex.Split(lines[i], SPLIT_RE);  // 做切行的正規化
            if (fields.Length == 0 || fields[0] == string.Empty)
                continue;                                       // 跳過空行

            string index1 = string.Empty;
            string index2 = string.Empty;
            Dictionary<string, string> o = new Dictionary<string, string>();
            for (var j = 0; j < header.Length && j < fields.Length; j++)
            {
                string v = fields[j];
                // Strips leading and trailing double quotes and removes every backslash, so a
                // field written as "x\y" is stored as xy.
                v = v.TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\", "");
                string f = v;
                o[header[j]] = f;           // 將欄位名跟欄位值對應

                if (j == 0)
                    index1 = f;

                if (j == 1)
                    index2 = f;
            }
            // The key is the plain concatenation of the first two columns: 10 and 2 give 102, and
            // so do 1 and 02, in which case Add throws. This loader fills only the dictionary, not
            // list or indexList.
            dicstionaryList.Add(index1 + index2, o);  // 字典：索引 + 表格資料 
        }

        isLoaded = true;
    }

    /// <summary>特定欄位格式是"30~50" 為隨機產生數值</summary>
    public void ReadAllTableWithTilde(string file)
    {
        // 讀取表格檔案並切分出行數
        TextAsset content = AssetLoader.ins().LoadData(file);
        string source = content.text;

        if (source == null)
        {
            ErrorLog.ins().PrintCommand(ErrorLog.Result.FileNull);
            return;
        }

        string[] lines = Regex.Split(source, LINE_SPLIT_RE);

        if (lines.Length <= 1)
        {
            return;
        }
        // -----------------------------------------------

        string[] header = Regex.Split(lines[0], SPLIT_RE);      // 切出第1行(欄位標題)

        // 從第2行(資料內容)開始切
        // 將切出來的每行再切出：欄位值
        for (int i = 1; i < lines.Length; i++)
        {
            string[] fields = Regex.Split(lines[i], SPLIT_RE);  // 做切行的正規化
            if (fields.Length == 0 || fields[0] == string.Empty)
                continue;                                       // 跳過空行

            string index = string.Empty;
            Dictionary<string, string> o = new Dictionary<string, string>();
            for (int j = 0; j < header.Length && j < fields.Length; j++)
            {
                string v = fields[j];
                v = v.TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\", "");
                string f = v;

                // A range such as 30~50 is stored as its left part, 30. This also applies to the
                // first column, so the row index loses any ~ suffix.
                if (f.Contains("~"))
                    f = GetFirstValue(f,"~");

                o[header[j]] = f;           // 將欄位名跟欄位值對應
                if (j == 0)
                    index = f;
            }
            indexList.Add(index);           // 紀錄每個索引
            list.Add(o);                    // 紀錄資料
            dicstionaryList.Add(index, o);  // 字典：索引 + 表格資料 
        }

        isLoaded = true;
    }

    /// <summary>取得索引列表</summary>
    public List<string> GetTableIndex()
    {
        return indexList;
    }

    /// <summary>取得表格資料 List格式</summary>
    public List<Dictionary<string, string>> GetListTableData()
    {
        return list;
    }

    /// <summary>取得表格資料 Dictionary格式</summary>
    public Dictionary<string, Dictionary<string, string>> GetDictionaryTableData()
    {
        return dicstionaryList;
    }

    /// <summary> 讀取簡單的單行多管表(三欄表頭格式 KEY,内容,VALUE) </summary>
    public void ReadSingleColumn(string path, string file, bool isLocal = false)
    {
        TextAsset content = null;

        if (!isLocal)
            content = AssetLoader.ins().LoadLanguageData(path, file);//讀取檔案
        else
            content = Resources.Load("defaultdata/language/text_" + file) as TextAsset;//讀取本地檔案
        //讀取表格檔案並切分出行數
        string source = content.text;

        if (source == null)
        {
            ErrorLog.ins().PrintCommand(ErrorLog.Result.FileNull);
            return;
        }

        // Clearing first makes each call replace the previous key/value sheet instead of merging
        // into it.
        if (singlelist != null)
            singlelist.Clear();

        string[] lines = Regex.Split(source, LINE_SPLIT_RE);

        if (lines.Length <= 1)
            return;
        //(三欄表頭格式 KEY,内容,VALUE) 第一欄為KEY 第二欄為説明 第三欄為內容

        string[] header = Regex.Split(lines[0], SPLIT_RE);      // 切出第1行(欄位標題)

        // 從第2行(資料內容)開始切
        // 將切出來的每行再切出：欄位值
        for (int i = 1; i < lines.Length; i++)
        {
            string[] fields = Regex.Split(lines[i], SPLIT_RE);  // 做切行的正規化
            // Beyond this check only the first two fields are read, so each data row needs a comma
            // or fields[1] throws. On a repeated key a MultiKey error is logged and the first
            // value is kept.
            if (fields.Length == 0 || fields[0] == string.Empty)
                continue;                                       // 跳過空行

            //判定多重KEY
            if(singlelist.ContainsKey(fields[0]))
                ErrorLog.ins().PrintCommand(ErrorLog.Result.MultiKey);
            else
                singlelist.Add(fields[0], fields[1]);
        }

        isLoaded = true;
    }

    /// <summary> 讀取語言簡單的單行多管表(三欄表頭格式 KEY,内容,VALUE) </summary>
    public Dictionary<string, string> GetSingleColumnData()
    {
        return singlelist;
    }

    /// <summary> 拆分出~左邊的字串 </summary>
    string GetFirstValue(string value, string mark)
    {
        // Splits on the first character of mark only and returns the text before its first
        // occurrence: 30~50 gives 30, and ~50 gives an empty string.
        return value.Split(mark[0])[0];
    }

    void CheckMark(string value)
    {
        if (value.Contains("~"))
        {
            int value1 = int.Parse(value.Split("~"[0])[0]);
            int value2 = int.Parse(value.Split("~"[0])[1]);
            int[] temp = { value1, value2 };
        }
    }

}
