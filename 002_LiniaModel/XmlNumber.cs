using System.Globalization;

namespace LiniaModel
{
    /// <summary>
    /// Reads a number of a model or combinations file. Numbers are written invariantly; a file written by an earlier
    /// build holds them in the culture of the machine that wrote it, and is read on that machine as it was written.
    /// </summary>
    internal static class XmlNumber
    {
        internal static float Parse(string s)
        {
            float value;
            // Invariant culture is tried first so that files written now read the same on every
            // machine. Only when that fails does the current culture apply, and float.Parse throws
            // FormatException if neither culture can read the text.
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return float.Parse(s, NumberStyles.Float, CultureInfo.CurrentCulture);
        }
    }
}
