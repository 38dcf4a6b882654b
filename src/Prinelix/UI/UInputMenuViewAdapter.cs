/*
 * Builds and wires the Unity widgets of the input options menu. On Awake it hands itself to the
 * scene's InputMenuPresenter and takes Visible from the menu object's active state. Show and Hide
 * then set that object's active state to Visible after the base call. The Create methods
 * instantiate prefabs under a category header's ElementsContainer. Only CreateInputField records
 * its result, in the list that DestroyInputFields and SetNavigation walk. SetNavigation chains the
 * input-field rows vertically, from the last option of the preceding category down to the default
 * button, with left leading to the input menu button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Utilities;
using Rewired;
using UnityEngine;

namespace Prinelix.UI
{
	public class UInputMenuViewAdapter : ViewAdapterBase, IInputMenuViewAdapter, IOptionsPanelView
	{
		[SerializeField] private GameObject _inputMenuGameObject = null;
		[SerializeField] private GameObject _inputMenuButton = null;
		[SerializeField] private Transform _categoriesContainer = null;
		[SerializeField] private TMPLabelButtonViewAdapter _defaultButton = null;
		[SerializeField] private UScrollviewViewAdapter _scrollview = null;

		[SerializeField] private TMPOptionButtonViewAdapter _inputOptionButtonPrefab = null;
		[SerializeField] private TMPOptionSliderViewAdapter _inputOptionSliderPrefab = null;
		[SerializeField] private TMPInputMapCategoryHeader _inputMapCategorySubheaderPrefab = null;
		[SerializeField] private TMPOptionInputFieldButtonViewAdapter _inputFieldPrefab = null;
		[SerializeField] private USelectableViewAdapter _controllerLayoutImagePrefab = null;

		private List<IOptionButtonViewAdapter> _inputOptionButtons = new List<IOptionButtonViewAdapter>();
		private List<IOptionSliderViewAdapter> _inputOptionSliders = new List<IOptionSliderViewAdapter>();
		private List<IOptionInputFieldButtonViewAdapter> _inputFieldButtons = new List<IOptionInputFieldButtonViewAdapter>();

		public Transform CategoriesContainer { get { return _categoriesContainer; } }
		public ILabelButtonViewAdapter DefaultButton { get { return _defaultButton; } }
		public IScrollviewViewAdapter Scrollview { get { return _scrollview; } }


		#region Unity Methods

		private void Awake()
		{
			// The presenter is looked up in the scene rather than referenced, so an
			// InputMenuPresenter must exist when this view wakes.
			FindObjectOfType<InputMenuPresenter>().Initialize(this);

			// Visible starts from the inspector's active state of the menu object.
			Visible = _inputMenuGameObject.activeSelf;
		}
		#endregion

		public override void Show()
		{
			base.Show();

			// The menu object's active state follows Visible as it stands after base.Show.
			_inputMenuGameObject.SetActive(Visible);
		}

		public override void Hide()
		{
			base.Hide();

			_inputMenuGameObject.SetActive(Visible);
		}

		#region Interface

		public IInputMapCategoryHeader CreateInputCategorySubheader(IOptionCategoryHeader header)
		{
			// Passing false to SetParent keeps the prefab's local layout relative to the new
			// parent instead of preserving its world position.
			var category = Instantiate(_inputMapCategorySubheaderPrefab);
			category.transform.SetParent(header.ElementsContainer, false);

			return category;
		}

		public IOptionButtonViewAdapter CreateInputOptionButton(IOptionCategoryHeader header)
		{
			var option = Instantiate(_inputOptionButtonPrefab);
			option.transform.SetParent(header.ElementsContainer, false);

			return option;
		}

		public IOptionSliderViewAdapter CreateInputOptionSlider(IOptionCategoryHeader header)
		{
			var option = Instantiate(_inputOptionSliderPrefab);
			option.transform.SetParent(header.ElementsContainer, false);

			return option;
		}

		public IOptionInputFieldButtonViewAdapter CreateInputField(IOptionCategoryHeader header)
		{
			var option = Instantiate(_inputFieldPrefab);
			option.transform.SetParent(header.ElementsContainer, false);
			// Moving the field to the end keeps sibling order matching the order of
			// _inputFieldButtons, which SetNavigation relies on for up and down.
			option.transform.SetAsLastSibling();
			// Only input fields are recorded, for later navigation wiring and destruction.
			_inputFieldButtons.Add(option);

			return option;
		}

		public ISelectableViewAdapter CreateControllerLayoutImage(IOptionCategoryHeader header)
		{
			USelectableViewAdapter controllerLayoutImageAdapter = Instantiate(_controllerLayoutImagePrefab);
			controllerLayoutImageAdapter.transform.SetParent(header.ElementsContainer, false);

			return controllerLayoutImageAdapter;
		}

		public void DestroyInputOptionButtons()
		{
			int inputOptionButtonsCount = _inputOptionButtons.Count;
			// The count is cached before the loop, and the list is cleared afterwards so no
			// references to destroyed objects remain.
			for (int i = 0; i < inputOptionButtonsCount; i++)
			{
				BravaNia.Destroy(_inputOptionButtons[i].transform.gameObject);
			}
			_inputOptionButtons.Clear();
		}

		public void DestroyInputOptionSliders()
		{
			int inputOptionSlidersCount = _inputOptionSliders.Count;
			for (int i = 0; i < inputOptionSlidersCount; i++)
			{
				BravaNia.Destroy(_inputOptionSliders[i].transform.gameObject);
			}
			_inputOptionSliders.Clear();
		}

		public void DestroyInputFields()
		{
			int inputFieldButtonsCount = _inputFieldButtons.Count;
			for (int i = 0; i < inputFieldButtonsCount; i++)
			{
				BravaNia.Destroy(_inputFieldButtons[i].transform.gameObject);
			}

			_inputFieldButtons.Clear();
		}

		public void SetNavigation(IList<IOptionCategoryHeader> categories)
		{
			// find the 'controls mapping' category
			var controlsCat = categories.FirstOrDefault(category => category.Id == "OPTIONS_INPUT_MENU_LABEL_CONTROL_MAPPING".GetHashCode());
			IOptionCategoryHeader mapCategoryBefore = null;
			// If no header has the matching Id, IndexOf(null) gives -1, the decrement makes it -2,
			// and no preceding category is used.
			var mapCategoryIndex = categories.IndexOf(controlsCat);
			// find the index of the category's prev neighbor
			mapCategoryIndex -= 1;
			// When the controls category is first, at index 0, the decrement gives -1 and there is
			// no previous category either.
			if (mapCategoryIndex >= 0)
			{
				// grab the category adjacent to the controller mapping
				mapCategoryBefore = categories[mapCategoryIndex];
			}

			// This stays null when there is no previous category or it has no children; the first
			// row's Up then receives null.
			Transform controllerOptionsLow = null;
			if (mapCategoryBefore != null)
			{
				int childCount = mapCategoryBefore.ElementsContainer.childCount;
				if (childCount > 0)
				{
					// grab the last element of options for the preceding category
					controllerOptionsLow = mapCategoryBefore.ElementsContainer.GetChild(childCount - 1);
				}
			}
			for (int i = 0; i < _inputFieldButtons.Count; i++)
			{
				// The cast assumes every entry is the concrete TMP type, which holds because
				// CreateInputField is the only method that adds to the list.
				TMPOptionInputFieldButtonViewAdapter inputField = (TMPOptionInputFieldButtonViewAdapter)_inputFieldButtons[i];
				inputField.transform.SetNavigation(NavigationDirection.Left, _inputMenuButton.transform);

				// assign button nav on the input field rows to go up/down through them
				int prevIndex = i - 1;
				// With three fields: field 0 goes up to controllerOptionsLow, field 1 to field 0,
				// and field 2 to field 1. Down runs field 0 to 1, 1 to 2, and 2 to _defaultButton.
				var prevElement = prevIndex < 0 ? controllerOptionsLow : _inputFieldButtons[prevIndex].transform;
				inputField.transform.SetNavigation(NavigationDirection.Up, prevElement);

				int nextIndex = i + 1;
				Transform nextElement = nextIndex >= _inputFieldButtons.Count ? _defaultButton.transform : _inputFieldButtons[nextIndex].transform;
				inputField.transform.SetNavigation(NavigationDirection.Down, nextElement);

				// then their buttons have to be assigned up/down navigation
				var customizeAction = inputField.Buttons[0];
				var gamepadAction = inputField.Buttons[1];
				customizeAction.transform.SetNavigation(NavigationDirection.Up, prevElement);
				customizeAction.transform.SetNavigation(NavigationDirection.Down, nextElement);

				gamepadAction.transform.SetNavigation(NavigationDirection.Up, prevElement);
				gamepadAction.transform.SetNavigation(NavigationDirection.Down, nextElement);
			}
		}

		#endregion
	}
}
