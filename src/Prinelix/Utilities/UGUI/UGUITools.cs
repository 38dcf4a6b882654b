// Rich-text helpers for UI labels: wraps text in a color tag.
namespace Prinelix.Utilities.UGUI
{
    public static class UGUITools
    {
        /// <summary>
        /// The text inside a rich-text color tag; the color is six hex digits without '#', e.g.
        /// "FF0000" gives "&lt;color=#FF0000&gt;text&lt;/color&gt;".
        /// </summary>
        public static string FormatColor(this string text, string hexColor)
        {
            return "<color=#" + hexColor + ">" + text + "</color>";
        }
    }
}
