/*
 * Unity-side view for the save menu. It exposes its serialized button, input field, canvas group
 * and image adapters through IMapEditorSaveMenuViewAdapter, and shows or hides the menu by
 * toggling a save panel. Awake finds a MapEditorSaveMenuPresenter in the scene and initializes it
 * with this view, so the presenter is set up during this object's Awake.
 */
using UnityEngine;

namespace Prinelix.UI.MapEditor
{
	[RequireComponent(typeof(MapEditorSaveMenuPresenter))]
	public class UMapEditorSaveMenuViewAdapter : ViewAdapterBase, IMapEditorSaveMenuViewAdapter
	{
		[SerializeField]
		private GameObject _savePanel;

		[SerializeField]
		private UCanvasGroupViewAdapter _canvasGroup;

		public Texture2D DefaultPreviewImage;
		public GameObject PreviewImageSlotPrefab;
		public GameObject PreviewImageSlotContainer;

		[SerializeField]
		private TMPLabelButtonViewAdapter _saveButton;

		[SerializeField]
		private TMPLabelButtonViewAdapter _backButton;

		[SerializeField]
		private TMPInputFieldViewAdapter _nameInputField;

		[SerializeField]
		private TMPInputFieldViewAdapter _descriptionInputField;

		[SerializeField]
		private UImageViewAdapter _previewImage;

		public ICanvasGroupViewAdapter CanvasGroup => _canvasGroup;

		public ILabelButtonViewAdapter SaveButton => _saveButton;

		public ILabelButtonViewAdapter BackButton => _backButton;

		public IInputFieldViewAdapter NameInputField => _nameInputField;

		public IInputFieldViewAdapter DescriptionInputField => _descriptionInputField;

		public IImageViewAdapter PreviewImage => _previewImage;

		private void Awake()
		{
			// FindObjectOfType returns an active presenter anywhere in the scene, not necessarily
			// the one RequireComponent places on this object.
			FindObjectOfType<MapEditorSaveMenuPresenter>().Initialize(this);
		}

		public override void Show()
		{
			// Base Show and Hide run only when the panel actually changes state, so repeated calls
			// are no-ops.
			if (!_savePanel.activeSelf)
			{
				_savePanel.SetActive(true);

				base.Show();
			}
		}

		public override void Hide()
		{
			if (_savePanel.activeSelf)
			{
				_savePanel.SetActive(false);

				base.Hide();
			}
		}
	}
}
