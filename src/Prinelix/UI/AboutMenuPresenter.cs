/*
 * Forwards option-panel calls to a serialized AboutMenuView: Show always shows it, Hide acts only
 * while the view is visible, and Apply does nothing.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class AboutMenuPresenter : MonoBehaviour, IOptionPanel
	{
		[SerializeField] private AboutMenuView _view = null;

		public Transform GetCategoriesContainer()
		{
			return _view.CategoriesContainer;
		}

		public void Show()
		{
			_view.Show();
		}

		public void Hide()
		{
			if (_view.Visible == false)
				return;

			_view.Hide();
		}

		public void Apply()
		{

		}
	}
}
