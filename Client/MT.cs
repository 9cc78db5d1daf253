/*
 * Static helpers for the client UI. They set one axis of a Transform's local position or scale
 * (directly, by offset, or eased per frame), build NGUI label markup and debug strings, map order
 * and item flags to display states, and format fees, times and phone numbers. The methods keep no
 * state; the order and fee helpers read Coffee business types, and BotLeftToCenterPerspective and
 * the localized text helpers read MGUI and Localization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Time = UnityEngine.Time;
using Shark.Common;
using Coffee.Business;
using Coffee.Data;
using Shark;
using Coffee.Common;

public class MT
{
    /// <summary>
    /// Logs both objects as an error only when the transform name equals the one literal; VecPos
    /// and VecPos2 call it on every move, so only that object's moves are logged.
    /// </summary>
    public static void WatchObj(string name, object objA, object objB)
    {
        if (name == "go_ MENU GROUPS_trans_gr")
        {
            Debug.LogError(name + "_" + objA + "_" + objB);
        }
    }
    /// <summary>
    /// Sets one local position axis: direction 1 is x, 2 is y, 3 is z, and any other value leaves
    /// the transform unchanged.
    /// </summary>
    public static void VecPos(Transform target, int direction, float value)
    {
        if (target != null)
        {
            WatchObj(target.name, value, null);
            // A NaN coordinate is logged and replaced by 0 before it reaches localPosition.
            if (float.IsNaN(value))
            {
                Debug.Log("someFloatIsNaN");
                value = 0;
            }
            if (direction == 1)
                target.localPosition = new Vector3(value, target.localPosition.y, target.localPosition.z);
            else if (direction == 2)
                target.localPosition = new Vector3(target.localPosition.x, value, target.localPosition.z);
            else if (direction == 3)
                target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, value);
        }
    }

    /// <summary>
    /// Same axis numbering as VecPos, applied to localScale, with no NaN check.
    /// </summary>
    public static void VecScale(Transform target, int direction, float value)
    {
        if (target != null)
        {
            if (direction == 1)
                target.localScale = new Vector3(value, target.localScale.y, target.localScale.z);
            else if (direction == 2)
                target.localScale = new Vector3(target.localScale.x, value, target.localScale.z);
            else if (direction == 3)
                target.localScale = new Vector3(target.localScale.x, target.localScale.y, value);
        }
    }

    /// <summary>
    /// Adds value to one scale axis, so repeated calls accumulate; for example 1 plus 0.25 on x
    /// gives x = 1.25.
    /// </summary>
    public static void VecScaleAdd(Transform target, int direction, float value)
    {
        if (target != null)
        {
            if (direction == 1)
                target.localScale = new Vector3(target.localScale.x + value, target.localScale.y, target.localScale.z);
            else if (direction == 2)
                target.localScale = new Vector3(target.localScale.x, target.localScale.y + value, target.localScale.z);
            else if (direction == 3)
                target.localScale = new Vector3(target.localScale.x, target.localScale.y, target.localScale.z + value);
        }
    }

    /// <summary>
    /// Both NaN checks run before the null check, so NaN input is logged even when target is null.
    /// </summary>
    public static void VecPos2(Transform target, float x, float y)
    {
        if (float.IsNaN(x))
        {
            Debug.Log("someFloatIsNaN");
            x = 0;
        }
        if (float.IsNaN(y))
        {
            Debug.Log("someFloatIsNaN");
            y = 0;
        }
        if (target != null)
        {
            WatchObj(target.name, x, y);
            // The Vector2 converts to a Vector3 with z = 0, so any previous local z is lost.
            target.localPosition = new Vector2(x, y);
        }

    }

    /// <summary>
    /// Offsets one local position axis by value, with the same 1/2/3 axis numbering.
    /// </summary>
    public static void VecAdd(Transform target, int direction, float value)
    {
        if (target != null)
        {
            if (direction == 1)
                target.localPosition = new Vector3(target.localPosition.x + value, target.localPosition.y, target.localPosition.z);
            else if (direction == 2)
                target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y + value, target.localPosition.z);
            else if (direction == 3)
                target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, target.localPosition.z + value);
        }
    }



    /// <summary>
    /// Eases one position axis toward valTo by a frame-rate dependent step: each call covers
    /// deltaTime * 22 of the remaining gap. At 60 fps, from x = 0 toward 100, one call gives about
    /// 36.7. Mathf.Lerp clamps t to 1, so at deltaTime of 1/22 s or more the axis snaps to valTo.
    /// It must be called every frame to converge.
    /// </summary>
    public static void VecLerp(Transform target, int direction, float valTo)
    {
        if (target != null)
        {
            float valNow = 0;
            if (direction == 1)
            {
                valNow = Mathf.Lerp(target.localPosition.x, valTo, Time.deltaTime * 22f);
                target.localPosition = new Vector3(valNow, target.localPosition.y, target.localPosition.z);
            }
            else if (direction == 2)
            {
                valNow = Mathf.Lerp(target.localPosition.y, valTo, Time.deltaTime * 22f);
                target.localPosition = new Vector3(target.localPosition.x, valNow, target.localPosition.z);
            }
            else if (direction == 3)
            {
                valNow = Mathf.Lerp(target.localPosition.z, valTo, Time.deltaTime * 22f);
                target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, valNow);
            }
        }
    }

    /// <summary>
    /// Same easing as VecLerp at half the rate (factor 11); at 60 fps, from 0 toward 100, one call
    /// gives about 18.3.
    /// </summary>
    public static void VecLerpSlower(Transform target, int direction, float valTo)
    {
        if (target != null)
        {
            float valNow = 0;
            if (direction == 1)
            {
                valNow = Mathf.Lerp(target.localPosition.x, valTo, Time.deltaTime * 11f);
                target.localPosition = new Vector3(valNow, target.localPosition.y, target.localPosition.z);
            }
            else if (direction == 2)
            {
                valNow = Mathf.Lerp(target.localPosition.y, valTo, Time.deltaTime * 11f);
                target.localPosition = new Vector3(target.localPosition.x, valNow, target.localPosition.z);
            }
            else if (direction == 3)
            {
                valNow = Mathf.Lerp(target.localPosition.z, valTo, Time.deltaTime * 11f);
                target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, valNow);
            }
        }
    }

    /// <summary>
    /// Eases one localScale axis with factor 12; at 60 fps, from 1 toward 2, one call gives 1.2.
    /// </summary>
    public static void VecLerpS(Transform target, int direction, float valTo)
    {
        if (target != null)
        {
            float valNow = 0;
            if (direction == 1)
            {
                valNow = Mathf.Lerp(target.localScale.x, valTo, Time.deltaTime * 12f);
                target.localScale = new Vector3(valNow, target.localScale.y, target.localScale.z);
            }
            else if (direction == 2)
            {
                valNow = Mathf.Lerp(target.localScale.y, valTo, Time.deltaTime * 12f);
                target.localScale = new Vector3(target.localScale.x, valNow, target.localScale.z);
            }
            else if (direction == 3)
            {
                valNow = Mathf.Lerp(target.localScale.z, valTo, Time.deltaTime * 12f);
                target.localScale = new Vector3(target.localScale.x, target.localScale.y, valNow);
            }
        }
    }

    public static float FloatDistance(float floatA, float floatB)
    {
        return Mathf.Abs(floatA - floatB);
    }

    /// <summary>
    /// Wraps input in NGUI bbcode tags from a comma list. Style tags close with their own end tag,
    /// any other tag closes with the literal "[ff]". Example: "b,u" and "Hi" give
    /// "[b][u]Hi[/b][/u]"; closers follow the opening order, not the reverse. A null or empty list
    /// returns input unchanged.
    /// </summary>
    public static string LbFormat(string symbols, string input)
    {
        string bodya = string.Empty;
        string bodyb = string.Empty;
        if (!string.IsNullOrEmpty(symbols))
        {
            string[] tokens = symbols.Split(new[] { ","[0] });

            foreach (string tag in tokens)
            {
                bodya += "[" + tag + "]";
                if (tag == "b" || tag == "i" || tag == "u" || tag == "s" || tag == "sub" || tag == "sup")
                    bodyb += "[/" + tag + "]";
                else
                    bodyb += "[ff]";
            }
        }

        return bodya + input + bodyb;
    }

    /// <summary>
    /// [c] makes NGUI ignore the label's tint and [-] restores the previous colour, so only input
    /// takes the encoded colour.
    /// </summary>
    public static string LbColor(string input, Color color)
    {
        return "[c][" + NGUIText.EncodeColor(color) + "]" + input + "[-][/c]";
    }

    /// <summary>
    /// Same as the Color overload, but strColor is inserted as given, so it must already be a hex
    /// colour without brackets.
    /// </summary>
    public static string LbColor(string input, string strColor)
    {
        return "[c][" + strColor + "]" + input + "[-][/c]";
    }

    public static bool StringNotNull(string str)
    {
        if (string.IsNullOrEmpty(str))
            return false;
        return true;
    }

    /// <summary>
    /// Logs each item's processing and served flags and returns true in every case.
    /// </summary>
    public static bool OrderDoneProcessing(Order o)
    {
        bool cp = true;
        foreach (OrderedItem oi in o.Items)
        {
            MT.L(oi.IsProccessing + "~" + oi.IsServed);
        }
        return cp;
    }

    /// <summary>
    /// Counts served items; an unserved item that is processing returns Orange at once. After the
    /// item at index 40 the loop stops, so at most 41 items are read. No served item gives Yellow,
    /// including an empty order, and at least one gives Green. Example: [served, idle] gives Green;
    /// [idle, idle] gives Yellow.
    /// </summary>
    public static OrderState CheckTableState(Order o)
    {
        int cp = 0;
        for (int n = 0; n < o.Items.Length; n++)
        {
            if (o.Items[n].IsServed)
            {
                cp += 1;
            }
            else if (o.Items[n].IsProccessing)
            {
                return OrderState.Orange;
            }

            if (n >= 40)
            {
                break;
            }
        }
        if (cp == 0)
        {
            return OrderState.Yellow;
        }
        else
        {
            return OrderState.Green;
        }
    }

    /// <summary>
    /// Null counts as Orange. Served returns Green whatever the processing flag; processing only
    /// returns Orange; neither flag returns Gray.
    /// </summary>
    public static OrderState CheckItemState(OrderedItem oi)
    {
        if (oi == null)
        {
            return OrderState.Orange;
        }
        else if (!oi.IsProccessing && !oi.IsServed)
        {
            return OrderState.Gray;
        }
        else if (oi.IsProccessing && !oi.IsServed)
        {
            return OrderState.Orange;
        }
        else
        {
            return OrderState.Green;
        }
    }

    /// <summary>
    /// Each element goes on its own line with a "_ " prefix; for example [a, b] gives "_ a\n_ b\n".
    /// </summary>
    public static string ListLines(object[] arr)
    {
        string cp = string.Empty;
        for (int n = 0; n < arr.Length; n++)
        {
            cp += "_ " + arr[n] + "\n";
        }
        return cp;
    }

    /// <summary>
    /// Joins values with " _ " between them and none after the last; for example (1, 2, 3) gives "1
    /// _ 2 _ 3".
    /// </summary>
    public static string List(params object[] arr)
    {
        string cp = string.Empty;
        for (int n = 0; n < arr.Length; n++)
        {
            cp += arr[n] + (n < arr.Length - 1 ? " _ " : string.Empty);
        }
        return cp;
    }

    /// <summary>
    /// Treats elements as alternating key and value pairs: [a, 1, b, 2] gives "  a=1;  b=2;". An
    /// odd count leaves the last key without "=".
    /// </summary>
    public static string ListPairH(object[] arr)
    {
        string cp = string.Empty;
        bool isOn = true;
        for (int n = 0; n < arr.Length; n++)
        {
            cp += isOn ? "  " + arr[n] : "=" + arr[n] + ";";
            isOn = !isOn;
        }
        return cp;
    }

    /// <summary>
    /// Alternating pairs, one per line: [a, 1, b, 2] gives "a _ 1\na _ ..." formatted as "a _ 1\nb
    /// _ 2\n".
    /// </summary>
    public static string ListPairV(object[] arr)
    {
        string cp = string.Empty;
        bool isOn = true;
        for (int n = 0; n < arr.Length; n++)
        {
            cp += isOn ? string.Empty + arr[n] : " _ " + arr[n] + "\n";
            isOn = !isOn;
        }
        return cp;
    }

    public static string CheckNull(System.Object arr)
    {
        return arr != null ? arr.ToString() : "NULL";
    }

    public static Color ColInvert(Color c)
    {
        // The three-argument Color constructor sets alpha to 1, so the input's alpha is not kept.
        return new Color(1f - c.r, 1f - c.g, 1f - c.b);
    }

    /// <summary>
    /// Splits on '\n', drops empty lines and joins the rest with ", ": "a\n\nb\n" gives "a, b". A
    /// '\r' before each '\n' stays in the text.
    /// </summary>
    public static string LinesToComas(string line)
    {
        if (!string.IsNullOrEmpty(line))
        {
            string cp = string.Empty;
            string[] toks = line.Split(new[] { "\n"[0] });
            foreach (string tk in toks)
            {
                if (!string.IsNullOrEmpty(tk) && string.IsNullOrEmpty(cp))
                {
                    cp += tk;
                }
                else if (!string.IsNullOrEmpty(tk) && !string.IsNullOrEmpty(cp))
                {
                    cp += ", " + tk;
                }
            }
            return cp;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Two nulls are equal, one null is not, and otherwise each fee is fixed against its own price
    /// and the resulting values are compared.
    /// </summary>
    public static bool AppliedFeeAreEqual(AppliedFee afA, Price priceA, AppliedFee afB, Price priceB)
    {
        // The (object) casts make this a reference check, so an == overload on AppliedFee is not
        // used here.
        if ((object)afA == null && (object)afB == null)
        {
            return true;
        }
        if (afA == null && afB != null)
        {
            return false;
        }
        if (afA != null && afB == null)
        {
            return false;
        }
        if (afA.ToFixed(priceA).Value != afB.ToFixed(priceB).Value)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Rounds to two decimals, for example 1.234 to 1.23. Midpoints round to the even digit.
    /// </summary>
    public static decimal ShorterDecimal(decimal value)
    {
        return Math.Round(value, 2);
    }

    /// <summary>
    /// Compares by text: true when the name of state occurs anywhere in oi.State's string form, so
    /// a value that prints several names matches any of them. A null oi throws.
    /// </summary>
    public static bool ItemState(OrderedItem oi, OrderedItemStates state)
    {
        return oi.State.ToString().Contains(state.ToString());
    }

    public static string LocalizedDayOfWeek(DayOfWeek dow)
    {
        switch (dow)
        {
            case DayOfWeek.Monday:
                return Localization.Get("Dt-Mon");
            case DayOfWeek.Tuesday:
                return Localization.Get("Dt-Tue");
            case DayOfWeek.Wednesday:
                return Localization.Get("Dt-Wed");
            case DayOfWeek.Thursday:
                return Localization.Get("Dt-Thu");
            case DayOfWeek.Friday:
                return Localization.Get("Dt-Fri");
            case DayOfWeek.Saturday:
                return Localization.Get("Dt-Sat");
            case DayOfWeek.Sunday:
                return Localization.Get("Dt-Sun");
            default:
                // Reached only for a value outside the seven DayOfWeek names.
                return "?";
        }
    }

    /// <summary>
    /// Scales the point by the UI root's pixel size adjustment, then moves the origin from the
    /// bottom-left to the centre of MGUI.whl. Example: with adjustment 1 and a 1000 by 600 area,
    /// (0, 0) becomes (-500, -300).
    /// </summary>
    public static Vector2 BotLeftToCenterPerspective(Vector2 vec)
    {
        vec *= MGUI.sUIRoot.pixelSizeAdjustment;
        return new Vector2(vec.x - MGUI.whl.width * 0.5f, vec.y - MGUI.whl.height * 0.5f);
    }



    public static Vector3 VecClone(Vector3 org)
    {
        return new Vector3(org.x, org.y, org.z);
    }

    /// <summary>
    /// Copies the vector into an out target, such as a tween's from field.
    /// </summary>
    public static void VecCopy(Vector3 org, out Vector3 target) { target = org; }

    /// <summary>
    /// Fixes the fee against price; zero or positive results get a "+" sign and the first colour,
    /// negative ones the second. The text starts with a newline, so it sits on the line below.
    /// </summary>
    public static string FeeLBcolor(AppliedFee fee, Price price)
    {
        Price fp = fee.ToFixed(price).FixedValue;
        if (fp >= 0)
        {
            return MT.LbColor("\n+" + (string)fp, "1265ba");
        }
        else
        {
            return MT.LbColor("\n" + (string)fp, "db102d");
        }
    }

    /// <summary>
    /// Inserts a space before every fifth character, making groups of four: "0123456789" gives
    /// "0123 4567 89". The counter c resets to 0 at the break and is then incremented, so each
    /// later group also holds four characters.
    /// </summary>
    public static string PhoneNumberSplit(string str)
    {
        string cp = string.Empty;
        int c = 0;
        for (int n = 0; n < str.Length; n++)
        {
            if (c <= 3)
            {
                cp += str[n];
            }
            else
            {
                c = 0;
                cp += " " + str[n];
            }
            c++;
        }
        return cp;
    }

    public static DateTime CorrectTime(DateTime get)
    {
        // Adds the configured offset in hours; a negative offset moves the time back.
        return get.AddHours(Configuration.Data.TimeZoneOffset);
    }

    /// <summary>
    /// Describes the time since get relative to local DateTime.Now. Up to 1 minute gives the
    /// just-now text, under 60 gives rounded minutes, and over 60 up to 120 gives the one-hour
    /// text. Over 120 gives rounded hours, where Mathf.RoundToInt sends halves to the even number:
    /// 150 minutes is 2.5 hours and prints 2.
    /// </summary>
    public static string TimeSpanText(DateTime get)
    {
        string cp = string.Empty;
        TimeSpan ts = DateTime.Now - get;
        if (ts.TotalMinutes <= 1)
        {
            cp = Localization.Get("str-DelJustNow");
        }
        else if (ts.TotalMinutes < 60)
        {
            cp = Mathf.RoundToInt((float)ts.TotalMinutes) + Localization.Get("str-MinutesAgo");
        }
        else if (ts.TotalMinutes > 60 && ts.TotalMinutes < 120)
        {
            cp = Localization.Get("str-1HourAgo");
        }
        else if (ts.TotalMinutes > 120)
        {
            cp = Mathf.RoundToInt((float)ts.TotalHours) + Localization.Get("str-HoursAgo");
        }
        return cp;
    }

    public static void L(string message)
    {
        Debug.Log(message);
    }

    public static void L(object message)
    {
        // Calls ToString on the message, so a null message throws here; the same holds for LW and
        // LE.
        Debug.Log(message.ToString());
    }

    public static void LW(object message)
    {
        Debug.LogWarning(message.ToString());
    }

    public static void LE(object message)
    {
        Debug.LogError(message.ToString());
    }
}
