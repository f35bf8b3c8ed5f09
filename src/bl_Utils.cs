/*
 * Static helpers with no state of their own: reads and writes go straight to Application and
 * PlayerPrefs, and colours are parsed from hex text.
 */
using System.Globalization;
using UnityEngine;

public static class bl_Utils
{
    public static bool IsMobile
    {
        get { return Application.isMobilePlatform; }
    }

    /// <summary>
    /// Bools kept in PlayerPrefs as the ints 1 and 0.
    /// </summary>
    public static class PlayerPrefsX
    {
        public static bool GetBool(string key, bool defaultValue)
        {
            // Any stored int other than 1 reads as false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }

    public static class ColorUtils
    {
        /// <summary>
        /// "RRGGBB" to an opaque colour.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            // Reads three hex pairs from the start, so "FF8000" gives (1, 0.502, 0, 1); a leading
            // '#' or fewer than six characters throws.
            float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
            float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
            float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
            return new Color(r, g, b, 1);
        }
    }
}
