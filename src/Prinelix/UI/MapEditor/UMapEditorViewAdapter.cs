/*
 * Unity-side view for the map editor menu. It exposes resume, save and quit buttons and a title
 * label, plus a canvas group implemented explicitly so it is reachable only through
 * IMapEditorMenuViewAdapter. Awake hands this view to the first MapEditorMenuPresenter found in
 * the scene.
 */
using UnityEngine;

namespace Prinelix.UI.MapEditor
{
	public class UMapEditorViewAdapter : ViewAdapterBase, IMapEditorMenuViewAdapter
	{
		[SerializeField]
		private GameObject _mapEditorCanvas;

		[SerializeField]
		private UCanvasGroupViewAdapter _canvasGroup;

		[SerializeField]
		private TMPLabelButtonViewAdapter _resumeButton;

		[SerializeField]
		private TMPLabelButtonViewAdapter _saveButton;

		[SerializeField]
		private TMPLabelButtonViewAdapter _quitButton;

		[SerializeField]
		public TMPLabelViewAdapter _mapTitleLabel;

		ICanvasGroupViewAdapter IMapEditorMenuViewAdapter.CanvasGroup => _canvasGroup;

		public ILabelButtonViewAdapter ResumeButton => _resumeButton;

		public ILabelButtonViewAdapter SaveButton => _saveButton;

		public ILabelButtonViewAdapter QuitButton => _quitButton;

		public ILabelViewAdapter MapTitleLabel => _mapTitleLabel;

		private void Awake()
		{
			FindObjectOfType<MapEditorMenuPresenter>().Initialize(this);
		}

		public override void Show()
		{
			// Base Show and Hide run only when the canvas actually changes state, so repeated
			// calls do nothing.
			if (!_mapEditorCanvas.activeSelf)
			{
				_mapEditorCanvas.SetActive(true);

				base.Show();
			}
		}

		public override void Hide()
		{
			if (_mapEditorCanvas.activeSelf)
			{
				_mapEditorCanvas.SetActive(false);

				base.Hide();
			}
		}
	}
}
