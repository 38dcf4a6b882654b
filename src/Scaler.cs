/*
 * Every frame, edit mode included, makes this rect a square as wide as the parent's shorter side
 * minus _borderPx on each edge.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class Scaler : MonoBehaviour
{
	[SerializeField]
	private float _borderPx;

	private void Update()
	{
		var parent = (RectTransform)transform.parent;
		float size = Mathf.Min(parent.rect.width, parent.rect.height);
		size -= _borderPx * 2f;
		((RectTransform)transform).sizeDelta = new Vector2(size, size);
	}
}
