// Path helpers: joins path parts with forward slashes, the separator the game's paths use on
// every platform.
using System.IO;
using System.Text;

namespace Prinelix
{
    public static class PathTools
    {
        /// <summary>
        /// Joins the parts with '/', dropping empty parts and doubled separators; a rooted part
        /// starts the path again, as Path.Combine does.
        /// </summary>
        public static string Combine(params string[] parts)
        {
            var sb = new StringBuilder();
            foreach (var raw in parts)
            {
                if (string.IsNullOrEmpty(raw))
                    continue;
                string part = raw.Replace('\\', '/');
                if (Path.IsPathRooted(raw))
                    sb.Clear();
                if (sb.Length > 0 && sb[sb.Length - 1] != '/')
                    sb.Append('/');
                if (sb.Length > 0)
                    part = part.TrimStart('/');
                sb.Append(part);
            }
            return sb.ToString();
        }
    }
}
