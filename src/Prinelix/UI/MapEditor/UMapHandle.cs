/*
 * A UI handle that can be shown, hidden, sized, scaled and placed from screen coordinates by
 * activating its GameObject and setting its RectTransforms. Position reports this object's world
 * position, not that of the inner _handle.
 */
using UnityEngine;

namespace Prinelix.UI.MapEditor
{
	public class UMapHandle : ViewAdapterBase, IMapHandle
	{
		[SerializeField]
		private RectTransform _handle;

		[SerializeField]
		private UTextureViewAdapter _handleSprite;

		public Vector3 Position => transform.position;

		public ITextureViewAdapter HandleSprite => _handleSprite;

		public override void Show()
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
				base.Show();
			}
		}

		public override void Hide()
		{
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
				base.Hide();
			}
		}

		public void SetSize(Vector2 size)
		{
			_handle.sizeDelta = size;
		}

		public void SetScale(Vector2 scale)
		{
			_handle.localScale = new Vector3(scale.x, scale.y, 1);
		}

		/// <summary>
		/// Converts screen pixels into parent canvas units using the ratio of parent size to screen
		/// size. For example, a parent 1920 wide on a 960-pixel screen maps x=100 to 200. The
		/// parent must be a RectTransform, and the result is an anchored position measured from
		/// this handle's anchors.
		/// </summary>
		public void SetPosition(Vector2 screenPosition)
		{
			var canvas = (RectTransform)transform.parent;

			var x = canvas.sizeDelta.x / Screen.width;

			var y = canvas.sizeDelta.y / Screen.height;

			var position = new Vector2(screenPosition.x * x, screenPosition.y * y);

			((RectTransform)transform).anchoredPosition = position;
		}
	}
}
