/*
 * Static helpers for server time, strings stored in Sfs2X objects and arrays, Unix timestamps,
 * friend codes and thousands separators. Strings are written as UTF-8 byte arrays, and the readers
 * return an empty string when no bytes are stored under the key or index.
 */
using LitJson;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using System;
using System.Text;
using System.Globalization;

public class Util
{
    private static long serverTimedist;

    public static void initTimeDist(long unixDate)
    {
        // GetNowServerTime adds this gap back. At that moment the result has Ticks equal to
        // unixDate, and after that it advances with the local clock.
        serverTimedist = unixDate - DateTime.Now.Ticks;
    }
    public static DateTime GetNowServerTime()
    {
        return DateTime.Now.AddTicks(serverTimedist);
    }
    public static void PutStringToSFObject(ISFSObject dest, string key, string data)
    {
        //utf 8
        ByteArray binaryData = new ByteArray(System.Text.Encoding.UTF8.GetBytes(data));
        dest.PutByteArray(key, binaryData);
    }
    public static string GetStringFromSFSObject(ISFSObject source, string key)
    {
        string ret = string.Empty;
        ByteArray binaryData = source.GetByteArray(key);
        if (binaryData != null)
        {
            ret = System.Text.Encoding.UTF8.GetString(binaryData.Bytes);
        }
        return ret;
    }
    public static void AddStringToSFSArray(ISFSArray dest, string data)
    {
        //utf 8
        ByteArray binaryData = new ByteArray(System.Text.Encoding.UTF8.GetBytes(data));
        dest.AddByteArray(binaryData);
    }
    public static string GetStringFromSFSArray(ISFSArray source, int index)
    {
        string ret = string.Empty;
        ByteArray binaryData = source.GetByteArray(index);
        if (binaryData != null)
        {
            ret = System.Text.Encoding.UTF8.GetString(binaryData.Bytes);
        }
        return ret;
    }
    //====================轉換時間戳
    public static DateTime ConvertToDateTime(long unixDate)
    {
        DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // unixDate counts milliseconds, not seconds, from the UTC epoch, and the result is
        // converted to the device's time zone.
        DateTime date = start.AddMilliseconds(unixDate).ToLocalTime();
        return date;
    }

    /////====================好友碼格式
    public static string FormatFriendCode(long lFC)
    {
        if (lFC == 0)
        {
            return string.Empty;
        }
        // Pads to 12 digits and inserts a dash after each group of four, so 12345678 becomes
        // 0000-1234-5678. The later position is inserted first so that the earlier index does not
        // shift.
        string fcStr = lFC.ToString("000000000000");
        fcStr = fcStr.Insert(8, "-");
        fcStr = fcStr.Insert(4, "-");
        return fcStr;
    }    
    
    public static long FriendCodeToLong(string strFC)
    {
        long result = 0;
        // Any failure, including null, empty text, non-digits or overflow, returns 0.
        // FormatFriendCode treats 0 as having no code.
        try
        {
            string num = strFC.Replace("-", string.Empty);
            result = long.Parse(num);
        }
        catch(Exception)
        {
            
        }
        return result;
    }    

    //=========貨幣顯示千分位數字
    public static string NumberFractile(long value)
    {
        // The #,# pattern gives an empty string for 0, which becomes "0". 1234567 gives 1,234,567.
        string StatesValue = string.Format(CultureInfo.InvariantCulture, "{0:#,#}", value);
        if (string.IsNullOrEmpty(StatesValue))
            StatesValue = "0";
        return StatesValue;
    }
}
