using Prinelix.Events;

namespace Renmelia
{
    /// <summary>
    /// spyglass event
    /// </summary>
    public class SpyGlassZoomChangedEvent : IEvent
    {
        /// <summary>
        /// zoom level
        /// </summary>
        public float ZoomLevel;

        /// <summary>
        /// ctor
        /// </summary>
        public SpyGlassZoomChangedEvent(float zoomLevel)
        {
            this.ZoomLevel = zoomLevel;
        }
    }
}
