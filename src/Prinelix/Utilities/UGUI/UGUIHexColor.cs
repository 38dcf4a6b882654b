/*
 * Holds named colors as six hex digits, RRGGBB, without a leading #, so callers add any prefix
 * themselves. Some entries reuse the base colors: INSTRUCTION, TEXT_ITEM and TEXT_CONTROL equal
 * YELLOW, and TEXT_ORANGE equals ORANGE.
 */
using Prinelix.Terrain.Entities.Buildables;
using UnityEngine;

namespace Prinelix.Utilities.UGUI
{
    public static class UGUIHexColor
    {
        public const string RED = "C40000";
        public const string BLUE = "003CFF";
        public const string YELLOW = "FFE400";
        public const string GREEN = "00B600";
        public const string ORANGE = "FF9C00";

        /// <summary>
        /// These aliases are const, so each compiles to the same literal as YELLOW, and changing
        /// YELLOW changes every alias with it.
        /// </summary>
        public const string INSTRUCTION = YELLOW;
        public const string CONSOLE_PARAMETER = "33EE33";
        public const string CONSOLE_COMMAND = "2B99E7";
        public const string CONSOLE_AUTOCOMPLETE = "660090";
        public const string CONSOLE_SECONDARY_TEXT = "606060";

        /// <summary>
        /// Console colors by message level: log, warning, error, exception and assert.
        /// </summary>
        public const string CONSOLE_LOG = "DCDCDC";
		public const string CONSOLE_WARNING = "CCAA00";
		public const string CONSOLE_ERROR = "FF6000";
        public const string CONSOLE_EXCEPTION = "FF0000";
		public const string CONSOLE_ASSERT = "0000FF";

        public const string TEXT_RED = "953019";
        public const string TEXT_GREEN = "2f6400";
        public const string TEXT_ITEM = YELLOW;
        public const string TEXT_CONTROL = YELLOW;
        public const string TEXT_ORANGE = ORANGE;
    }
}
