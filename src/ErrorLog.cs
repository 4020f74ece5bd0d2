using UnityEngine;

/// <summary>
/// Reports faults met while reading the data tables.
/// </summary>
public class ErrorLog
{
    public enum Result
    {
        /// <summary>
        /// 檔案不存在
        /// </summary>
        FileNull,
        /// <summary>
        /// 重複的KEY
        /// </summary>
        MultiKey,
    }

    static ErrorLog pIns;

    public static ErrorLog ins()
    {
        if (pIns == null)
        {
            pIns = new ErrorLog();
        }
        return pIns;
    }

    public void PrintCommand(Result result)
    {
        switch (result)
        {
            case Result.FileNull:
                Debug.LogError("Table file missing or empty");
                break;
            case Result.MultiKey:
                Debug.LogError("Table has a repeated key; the later row is skipped");
                break;
        }
    }
}
