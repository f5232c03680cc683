/*
 * Static helpers used across the game. It includes a memory-based device check, recursive searches
 * and layer changes over a GameObject's transform children, time helpers, logging wrappers gated
 * by one flag, number formatting for display, typed reads from a string-to-object dictionary, and
 * a parser for month/day/year date strings. None of the methods keep state between calls apart
 * from the constant settings fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UtilScript : MonoBehaviour
{

    /// <summary>
    /// Every Log, LogWarning and LogError wrapper below prints only when this is true. With false,
    /// they do nothing.
    /// </summary>
    private static bool VERBOSE_DEBUGGING = false;

    private static int config_minRam = 200;
    private static int config_minVram = 16;
    /// <summary>
    /// Returns true unconditionally; it reads no device information.
    /// </summary>
    public static bool isShittyDevice()
    {
        return true;
    }

    /// <summary>
    /// Each score is -1 when Unity reports a size of 0 or less, 0 at or below the threshold, and 1
    /// above it. Sizes are in megabytes.
    /// </summary>
    public static bool advIsShitty()
    {
        int vRam = SystemInfo.graphicsMemorySize;
        int ram = SystemInfo.systemMemorySize;
        
        short vRamScore = -1;
        short ramScore = -1;
        
        if (vRam > 0)
        {
            if(vRam > config_minVram)
                vRamScore = 1;
            else
                vRamScore = 0;
        }
        if (ram > 0)
        {
            if(ram > config_minRam)
                ramScore = 1;
            else
                ramScore = 0;
        }

        // The result is false only when both sizes are known and above their thresholds. For
        // example, 512 MB RAM with 8 MB VRAM returns true, and any unknown size also returns true.
        if (ramScore == -1 || vRamScore == -1)
        {
            if(ramScore == 1)
                return true;
            
            if(vRamScore == 1)
                return true;
        }
        else if(ramScore == 1 && vRamScore == 1)
        {
            //its very plump
            return false;
        }

        return true;
    }


    /// <summary>
    /// Depth-first: a child's matching descendants are added before the child itself. The go passed
    /// in is never tested, only what lies below it.
    /// </summary>
    public static List<GameObject> FindChildenWithTag(GameObject go, string tag) 
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Transform child in go.transform) {
            GameObject childGo = child.gameObject;
            List<GameObject> oList = FindChildenWithTag(childGo, tag);
            if (0 < oList.Count)
                list.AddRange(oList);

            if (tag == childGo.tag) {
                list.Add(childGo); 
            }
        }
        return list;
        
    }

    /// <summary>
    /// Gives milliseconds within the current minute, from 0 to 59999. It wraps back to 0 at each
    /// new minute, so it only measures spans shorter than a minute.
    /// </summary>
    public static int Millis()
    {
        return DateTime.Now.Millisecond + (DateTime.Now.Second * 1000);
    }

    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    public static float CurrentUnixTime()
    {
        return UnixTime(DateTime.UtcNow);
    }

    /// <summary>
    /// Seconds from the fixed reference epoch to useTime, negative when useTime is earlier. The
    /// reference has unspecified Kind, and the subtraction compares ticks with no time zone
    /// conversion.
    /// </summary>
    public static float UnixTime(DateTime useTime)
    {
        DateTime epoch = new DateTime(0x7b2, 1, 1, 0, 0, 0, 0);
        // The double result is cast to float, which keeps about seven significant digits.
        return (float)(useTime - epoch).TotalSeconds;
    }

    //Logging methods with test sensitivity to turn on and off easily
    public static void Log(string s)
    {
        if (VERBOSE_DEBUGGING)
            Debug.Log(s);
    }

    public static void Log(object message, UnityEngine.Object context)
    {
        if (VERBOSE_DEBUGGING)
        {
            Debug.Log(message, context);
        }
    }

    public static void LogWarning(string s)
    {
        if (VERBOSE_DEBUGGING)
        {
        Debug.LogWarning(s);
        }
    }

    public static void LogWarning(object message, UnityEngine.Object context)
    {
        if (VERBOSE_DEBUGGING)
        {
            Debug.LogWarning(message, context);
        }
    }
    public static void LogError(string s)
    {
        if (VERBOSE_DEBUGGING)
        {
            Debug.LogError(s);
        }
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
        if (VERBOSE_DEBUGGING)
        {
            Debug.LogError(message, context);
        }
    }

    //apple rejects saving anywhere other than Documents
    public static string GetiPhoneDocumentsPath()
    {
        // Your game has read+write access to /var/mobile/Applications/XXXXXXXXXXXXXXXXXXXXXXXXXXXXXX/Documents
        // Application.dataPath returns
        // /var/mobile/Applications/XXXXXXXXXXXXXXXXXXXXXXXXXXXXXX/myappname.app/Data
        // Strip "/Data" from path
        var iOSPath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
        // Strip application name
        iOSPath = iOSPath.Substring(0, iOSPath.LastIndexOf('/'));
        var path = iOSPath + "/Documents";

        return path;
    }

    /// <summary>
    /// The "#,#" pattern adds group separators, so 1234567 becomes "1,234,567" in a culture that
    /// uses commas. Zero formats as an empty string.
    /// </summary>
    public static string FormatNumber(long num)
    {
        return string.Format ("{0:#,#}", num);
    }

    // It accepts more than 6 digits but could not format it after "M". So simply I implemented a very dirty code to support "{x}M{y}.{z}K" format.
    public static string FormatLargeValues(int intValue)
    {
        // With zero decimal places shiftBy is 1, so the multiply and divide by shiftBy below leave
        // values unchanged.
        int decimalPlaces = 0;//the default is 2, but we're going whole numbers

        int shiftBy = (int)Mathf.Pow(10, decimalPlaces);
        int denominator = 1;
        float number ;

        string largeNumSuffix = string.Empty;
        // Values of 100000 or more use the M/K form. 1250000 gives "1M250K". 150000 has 0
        // millions, so the M part is dropped and the result is "150K".
        if (intValue >= 100000)
        {
            denominator = 1000000;
            largeNumSuffix = "M";

            int millions = (intValue * shiftBy) / denominator;
            number = millions / (float)shiftBy;
            
            string text = string.Empty;
            if (number > 0f)
            {
                text = number + largeNumSuffix;
            }
            // The remainder below one million always gets a K part, even when it is zero, so
            // 2000000 gives "2M0K".
            int moduledInt = intValue % 1000000;
            denominator = 1000;
            int thousands = (moduledInt * shiftBy) / denominator;
            number = thousands / (float)shiftBy;
            text = text + number + "K";

            return text;
        }
        else
        {

            intValue = (intValue * shiftBy) / denominator;

            number = intValue / (float)shiftBy;
        }

        string format = String.Format ("{0:#,#}", number);
        // "#,#" turns 0 into an empty string, so this restores a visible zero.
        if(format == string.Empty)
            format = "0";

        return format + largeNumSuffix;
        
    }

    //
    // Json value parsing
    //

    public static int ParseJsonInt(Dictionary<string, object> dict, string key, int dflt = 0)
    {
        if (dict.ContainsKey(key))
        {
            // A missing key returns dflt. A present value that Convert cannot turn into the target
            // type throws instead of returning the default.
            return Convert.ToInt32(dict[key]);
        }
        else
        {
            return dflt;
        }
    }

    public static float ParseJsonFloat(Dictionary<string, object> dict, string key, float dflt = -1)
    {
        if (dict.ContainsKey(key))
        {
            // Converts through decimal before narrowing to float. The default for a missing key is
            // -1, not 0.
            return (float)Convert.ToDecimal(dict[key]);
        }
        else
        {
            return dflt;
        }
    }

    public static bool ParseJsonBool(Dictionary<string, object> dict, string key, bool dflt = false)
    {
        if (dict.ContainsKey(key))
        {
            // True only when the value converts to exactly 1. Any other number, such as 2, gives
            // false.
            return (Convert.ToInt32(dict[key]) == 1);
        }
        else
        {
            return dflt;
        }
    }

    public static string ParseJsonString(Dictionary<string, object> dict, string key, string dflt = null)
    {
        if (dict.ContainsKey(key))
        {
            return Convert.ToString(dict[key]);
        }
        else
        {
            return dflt;
        }
    }

    /// <summary>
    /// Parses a date string received from Facebook in the format: "m/d/yyyy".
    /// Returns Nullable<DateTime> object containing a date, or no value if parsing
    /// failed.
    /// </summary>
    public static DateTime? ParseFBDate(string dateString)
    {
        if (dateString == null)
            return null;

        // Expects month, day and year in that order, so "3/15/2000" is March 15. Any count of
        // parts other than three returns null.
        string[] dateParts = dateString.Split('/');
        if (dateParts.Length != 3)
            return null;

        int month;
        if (!Int32.TryParse(dateParts[0], out month))
            return null;

        int day;
        if (!Int32.TryParse(dateParts[1], out day))
            return null;

        int year;
        if (!Int32.TryParse(dateParts[2], out year))
            return null;

        // Parts that parse as integers but form no real date, such as month 13 or day 31 in a
        // 30-day month, make the constructor throw. This catch turns that into null.
        try
        {
            return new DateTime(year, month, day);
        }
        catch (ArgumentOutOfRangeException)
        {
            return null;
        }
    }
}
