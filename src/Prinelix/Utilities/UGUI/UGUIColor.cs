// Colors of UI text and images: warnings, states and highlights (see UGUIHexColor for the hex forms).
using UnityEngine;

namespace Prinelix.Utilities.UGUI
{
    public static class UGUIColor
    {
        public static readonly Color TEXT_RED = new Color(0.584f, 0.188f, 0.098f, 1f);
        public static readonly Color TEXT_GREEN = new Color(0.184f, 0.392f, 0.000f, 1f);
        public static readonly Color TEXT_YELLOW = new Color(1.000f, 0.894f, 0.000f, 1f);
        public static readonly Color TEXT_CYAN = new Color(0.000f, 0.784f, 0.902f, 1f);
        public static readonly Color TEXT_BRIGHT = new Color(0.941f, 0.941f, 0.941f, 1f);
    }
}
