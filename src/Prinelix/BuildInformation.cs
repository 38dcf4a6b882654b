// The game's build version, the oldest save version it still loads, and the version of its
// multiplayer protocol (peers must match).
using System;

namespace Prinelix
{
    public static class BuildInformation
    {
        /// <summary>
        /// Version of this build; written padded ("1.00.00") into saves, options and maps.
        /// </summary>
        public static readonly Version BuildVersion = new Version(1, 0, 0);

        /// <summary>
        /// Saves older than this are refused.
        /// </summary>
        public static readonly Version MinimumVersion = new Version(1, 0, 0);

        /// <summary>
        /// Sessions only list and accept peers with the same multiplayer version.
        /// </summary>
        public const ushort MultiplayerVersion = 1;

        /// <summary>
        /// The version as shown on the main menu, e.g. "v1.00.00".
        /// </summary>
        public static string GetPrettyString()
        {
            return $"v{BuildVersion.Major}.{BuildVersion.Minor:00}.{BuildVersion.Build:00}";
        }
    }
}
