// Stand-in for UnityEngine: RectTransform (a Transform with a rectangle, anchors and pivot) and RectTransformUtility. No layout pass: a rectangle follows its own values and its parent's rectangle when read.
namespace UnityEngine
{
    // GameObject swaps its Transform for this class when a component that needs it is added (see Core/Transform.cs).
    public class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public RectTransform() { }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { Vector2 keep = anchoredPosition; _anchorMin = value; anchoredPosition = keep; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { Vector2 keep = anchoredPosition; _anchorMax = value; anchoredPosition = keep; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { Vector2 keep = anchoredPosition; _pivot = value; anchoredPosition = keep; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        // The pivot's place relative to the anchors' reference point in the parent's rectangle.
        public Vector2 anchoredPosition
        {
            get { Vector2 reference = AnchorReference(); return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y); }
            set { Vector2 reference = AnchorReference(); localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }

        // In local space, the pivot at the origin: the anchors' span of the parent's size plus sizeDelta.
        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRect().size;
                float width = parentSize.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                float height = parentSize.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * width, -_pivot.y * height, width, height);
            }
        }

        private Rect ParentRect()
        {
            return parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 AnchorReference()
        {
            Rect p = ParentRect();
            return new Vector2(
                p.x + p.width * (_anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x),
                p.y + p.height * (_anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y));
        }
    }

    public static class RectTransformUtility
    {
        // Nothing is rendered, so every canvas is treated as screen space overlay: the screen point is taken as a world point on the rectangle's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
