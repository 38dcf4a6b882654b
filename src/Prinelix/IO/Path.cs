// The game's blob path helper: paths written with '/' only, so blob names match on every platform.
namespace Prinelix.IO
{
    /// <summary>
    /// Blob paths use '/' as their only separator, whatever the platform writes. Sanitize turns
    /// every '\' into '/' and folds repeated separators; a trailing '/' is kept.
    /// </summary>
    public static class Path
    {
        public static string Sanitize(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            string sanitized = path.Replace('\\', '/');
            // A leading "//" (a network share) keeps both of its separators.
            string prefix = sanitized.StartsWith("//") ? "/" : string.Empty;
            while (sanitized.Contains("//"))
            {
                sanitized = sanitized.Replace("//", "/");
            }
            return prefix + sanitized;
        }

        /// <summary>
        /// Joins the two parts with one '/'.
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1)) return Sanitize(path2);
            if (string.IsNullOrEmpty(path2)) return Sanitize(path1);
            return Sanitize(path1.TrimEnd('/', '\\') + "/" + path2.TrimStart('/', '\\'));
        }
    }
}
