using System;
using System.Collections.Generic;

namespace Prinelix.Language
{
    /// <summary>
    /// A mapping of rewired controller elements to sprite-text indices
    /// </summary>
    [System.Serializable]
    public class ControllerGlyphSet
    {
        public string Name;
        public Guid Guid;
        public List<ElementGlyphMap> ElementGlyphMaps = new List<ElementGlyphMap>();
    }

    [System.Serializable]
    public class ElementGlyphMap
    {
        /// <summary>
        /// One controller element and the sprite text shown for it.
        /// </summary>
        public string ElementName;
        public int ElementId;
        public string SpriteText;
    }
}
