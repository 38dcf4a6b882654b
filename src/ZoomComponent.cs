/*
 * Zooms a centre-anchored rect around the pointer with the scroll wheel, clamped between _minScale
 * and _maxScale. OnScroll adds the scroll delta times _step to the current scale. ApplyScale moves
 * the pivot to the pointer and shifts the position so the content stays still, then applies the
 * new scale. EncapsulateContent sizes the target to its children plus a border. ScaleToFitContent
 * uses that size to set a minimum scale that fits the viewport.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ZoomComponent : MonoBehaviour, IScrollHandler
{
    [SerializeField]
    private RectTransform _target;

    [SerializeField]
    private RectTransform _viewport;

	[SerializeField]
    private Camera _camera;

	[SerializeField]
    private float _minScale = .3f;

	[SerializeField]
    private float _maxScale = 1f;

	[SerializeField]
    private float _step = .25f;

	[SerializeField]
    private Vector2 _border;

	private float _currentScale = 1;

    private int _childCount;

    public void SetScale(float scale)
    {
        _currentScale = Mathf.Clamp(scale, _minScale, _maxScale);
        _target.localScale = new Vector3(_currentScale, _currentScale, 1);
    }

    public void SetMinScale(float minScale)
    {
        _minScale = minScale;
        if(_currentScale < _minScale)
        {
            SetScale(_minScale);
        }
    }

    public void SetMaxScale(float maxScale)
    {
        _maxScale = maxScale;
        if(_currentScale > _maxScale)
        {
            SetScale(_maxScale);
        }
    }

	private void Awake()
	{
		if (_target.anchorMin != new Vector2(0.5f, 0.5f)
			|| _target.anchorMax != new Vector2(0.5f, 0.5f))
		{
			Debug.LogWarning("Anchors are not set to Middle(center)");
		}

		// The canvas world camera replaces any serialized camera and is used for the
		// screen-to-local conversion in ApplyScale.
		_camera = GetComponentInParent<Canvas>().worldCamera;
	}

	public void Reset()
	{
		_target.pivot = new Vector2(0.5f, 0.5f);
		_target.localPosition = Vector3.zero;
	}

	public void EncapsulateContent()
	{
		int childCount = _target.childCount;
		// Bounds are recomputed only when the child count changes, so moving or resizing children
		// alone leaves the size unchanged.
		if (_childCount == childCount)
		{
			return;
		}

		_childCount = childCount;

		// The bounds start at the origin with zero size, so the origin is always inside them.
		var bounds = new Bounds();
		for (int i = 0; i < _target.childCount; i++)
		{
			var rect = (_target.GetChild(i) as RectTransform);

			if (rect == null)
			{
				continue;
			}

			// Each child counts as a cube of its width centred on its local position.
			var newBounds = new Bounds(rect.localPosition, Vector3.one * (rect.rect.width));
			bounds.Encapsulate(newBounds);
		}

		bounds.extents += new Vector3(_border.x, _border.y);
		_target.sizeDelta = new Vector2(bounds.size.x, bounds.size.y);
	}

	public void ScaleToFitContent()
	{
		EncapsulateContent();

		var dimension = Mathf.Max(_target.sizeDelta.x, _target.sizeDelta.y);
		// For example, content of 2000 by 1000 in an 800 by 600 viewport gives 600 / 2000 = 0.3
		// before the 0.999 factor.
		var minScaleValue = Mathf.Min(_viewport.rect.width, _viewport.rect.height) / dimension;

		minScaleValue = minScaleValue * .999f;
		SetMinScale(minScaleValue);
		SetScale(minScaleValue);
	}

	void IScrollHandler.OnScroll(PointerEventData eventData)
	{
		var stepMultiplyer = eventData.scrollDelta.y * _step;
		var newScaleValue = _currentScale + stepMultiplyer;

		ApplyScale(newScaleValue, eventData.position);
	}

	private void ApplyScale(float newScaleValue, Vector2 position)
	{
		var checkedScaleValue = Mathf.Clamp(newScaleValue, _minScale, _maxScale);
		if (checkedScaleValue.Equals(_currentScale))
		{
			return;
		}

		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_target, position, _camera, out localPoint);

		SetPivot(_target, localPoint);
		SetScale(checkedScaleValue);
	}

	private void SetPivot(RectTransform rectTransform, Vector2 localPoint)
	{
		var rect = rectTransform.rect;

		var x = (float)((localPoint.x - rect.x) / (rect.xMax - rect.x));
		var y = (float)((localPoint.y - rect.y) / (rect.yMax - rect.y));
		var newPivot = new Vector2(x, y);

		// Offsetting by the pivot change times the scaled size cancels the pivot move, so the
		// content does not jump before rescaling.
		var pivotMultiple = (rectTransform.pivot - newPivot) * _currentScale;
		var size = rect.size;
		var newPosition = new Vector3(pivotMultiple.x * size.x, pivotMultiple.y * size.y) * -1;

		rectTransform.pivot = newPivot;
		rectTransform.localPosition += newPosition;
	}
}
