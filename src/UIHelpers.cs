/*
 * Formats large numbers as short strings and holds opening colour tags for TextMeshPro rich text.
 */
using System;

public static class UIHelpers
{
    public static string NumberToDisplayString(double number)
    {
        string outputString;

        // Suffixes start only at ten of a unit, and the value is floored rather than rounded:
        // 9,999 stays "9999", 12,345 becomes "12K" and 15,600,000 becomes "15M". Negative values
        // fall through to the last branch, where -2.5 floors to "-3".
        if (Math.Floor(number) >= 10000000000000)
        {
            outputString = Math.Floor(number / 1000000000000).ToString("0") + "T";
        }
        else if (Math.Floor(number) >= 10000000000)
        {
            outputString = Math.Floor(number / 1000000000).ToString("0") + "B";
        }
        else if (Math.Floor(number) >= 10000000)
        {
            outputString = Math.Floor(number / 1000000).ToString("0") + "M";
        }
        else if (Math.Floor(number) >= 10000)
        {
            outputString = Math.Floor(number / 1000).ToString("0") + "K";
        }
        else
        {
            outputString = Math.Floor(number).ToString("0");
        }

        return outputString;
    }

    public const float LIGHTEN_AMOUNT = 0.25f; // Adjust this value to control how light the color gets

    /// <summary>
    /// Each string only opens a colour tag, so text that uses one needs a closing &lt;/color&gt;.
    /// </summary>
    public static string goldColorString = "<color=#c9b037>";
    public static string silverColorString = "<color=#d7d7d7>";
    public static string bronzeColorString = "<color=#ad8a56>";
    public static string blueColorString = "<color=#40c4ff>";
    public static string growthColorString = "<color=#80d8ff>";
    public static string keyColorString = "<color=#faa68c>";
    public static string lightBlueColorString = "<color=#add8e6>";
    public static string formulaColorString = "<color=#fadd8c>";
}
