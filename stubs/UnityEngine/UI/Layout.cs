// Stand-in for UnityEngine.UI: the layout, scaling, raycasting and scrolling components. They hold their settings; there is no layout pass.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2,
        }

        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; } = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight { get; set; }
    }

    /// <summary>
    /// This raycaster casts no rays, unlike Unity's, so no pointer event ever comes from it; such
    /// events have to be sent directly.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public virtual float minHeight { get; set; } = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        private float _horizontal;
        private float _vertical;

        public RectTransform content { get; set; }

        // 0 to 1; for the vertical position 1 is the top.
        public float horizontalNormalizedPosition
        {
            get { return _horizontal; }
            set { _horizontal = Mathf.Clamp01(value); }
        }

        public float verticalNormalizedPosition
        {
            get { return _vertical; }
            set { _vertical = Mathf.Clamp01(value); }
        }
    }
}
