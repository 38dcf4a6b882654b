namespace Prinelix.UI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Language;
	using MEC;
	using Rewired;
	using UnityEngine;
	using UnityEngine.UI;
	using Utilities;
	using Utilities.Reflection;

	public class InputMenuPresenter : MonoBehaviour, IOptionPanel
	{
		#region Nested Classes

		/// <summary>
		/// A helper enumeration for view to model mapping.
		/// </summary>
		private enum AssignedPlayer
		{
			[DescriptionAttribute("ASSIGNED_PLAYER_NONE")]
			None,
			[DescriptionAttribute("ASSIGNED_PLAYER_P1")]
			P1,
			[DescriptionAttribute("ASSIGNED_PLAYER_P2")]
			P2
		}

		#endregion

		//--------------------------------------------------------------

		#region Variables

		[SerializeField]
		private OptionsMenuPresenter _optionsMenuPresenter;

		private IInputMenuViewAdapter _view;
		private IInputFieldButtonViewAdapter _currentButton;
		private DialogueBoxViewAdapter _dialogue;
		private CoroutineHandle _timeoutSequence;

		private IOptionButtonViewAdapter _toggleRadialMenusButton;
		private IOptionButtonViewAdapter _crouchToggleButton;
		private IOptionButtonViewAdapter _sprintToggleButton;
		private IOptionButtonViewAdapter _autowalkButton;
		private IOptionSliderViewAdapter _smoothnessSlider;
		private IOptionSliderViewAdapter _sensitivitySlider;
		private IOptionButtonViewAdapter _invertYButton;

		private List<IOptionCategoryHeader> _optionCategories = new List<IOptionCategoryHeader>();
		private Dictionary<string, ControllerAssignment> _controllerAssignments = new Dictionary<string, ControllerAssignment>();
		private int _joystickIndexOffset;
		private bool _dirtyMappings;

		#endregion

		//--------------------------------------------------------------

		#region MonoBehaviour Methods

		private void Start()
		{
			// Mapping gives up after 5 seconds. The dialogue countdown rounds the remaining time
			// up, so it shows 5 down to 1 and never 0 while it is still waiting.
			InputMapper.Default.options.timeout = 5f;
			// Keys pressed together with modifiers are rejected, but a modifier key on its own
			// (for example Shift) can be bound as a primary key.
			InputMapper.Default.options.allowKeyboardKeysWithModifiers = false;
			InputMapper.Default.options.allowKeyboardModifierKeyAsPrimary = true;

			// These handlers drive the remapping dialogue lifecycle. The mapper is the shared
			// default instance, so they must be removed again in OnDestroy.
			InputMapper.Default.InputMappedEvent += InputMapper_InputMapped;
			InputMapper.Default.ConflictFoundEvent += InputMapper_ConflictFound;
			InputMapper.Default.StartedEvent += InputMapper_Started;
			InputMapper.Default.StoppedEvent += InputMapper_Stopped;
			InputMapper.Default.CanceledEvent += InputMapper_Cancelled;
			InputMapper.Default.ErrorEvent += InputMapper_Error;
			InputMapper.Default.TimedOutEvent += InputMapper_TimedOut;
		}

		/// <summary>
		/// Detaches from the shared default mapper so it does not keep calling into a destroyed
		/// presenter.
		/// </summary>
		private void OnDestroy()
		{
			InputMapper.Default.InputMappedEvent -= InputMapper_InputMapped;
			InputMapper.Default.ConflictFoundEvent -= InputMapper_ConflictFound;
			InputMapper.Default.StartedEvent -= InputMapper_Started;
			InputMapper.Default.StoppedEvent -= InputMapper_Stopped;
			InputMapper.Default.CanceledEvent -= InputMapper_Cancelled;
			InputMapper.Default.ErrorEvent -= InputMapper_Error;
			InputMapper.Default.TimedOutEvent -= InputMapper_TimedOut;
		}

		#endregion

		//--------------------------------------------------------------

		#region Public Methods

		public void Initialize(IInputMenuViewAdapter view)
		{
			_view = view;
			SetControlEvents();
		}

		public Transform GetCategoriesContainer()
		{
			return _view.CategoriesContainer;
		}

		public void Show()
		{
			// populate the panel.
			_view.Show();
			_view.DefaultButton.Show();

			// The shared apply button is re-pointed at this panel every time the panel is shown.
			_optionsMenuPresenter.SetApplyButtonEvent(ApplyButton_Click);
			PopulateControls();
			// Runs after the controls are populated, so that values just loaded from settings are
			// not counted as unsaved edits.
			_optionsMenuPresenter.ResetDirtySettings();
		}

		public void Hide()
		{
			// if the panel isn't visible, disregard.
			if(!_view.Visible)
			{
				return;
			}
			
			// Bindings are written straight into the live Rewired maps as soon as they are mapped.
			// Reloading the options when the panel is hidden is done only after at least one new
			// binding was captured.
			if(_dirtyMappings)
			{
				Options.Load();
				_dirtyMappings = false;
			}
			
			// hide the panel.
			_view.DefaultButton.Hide();
			_view.Hide();
		}
		
		void IOptionPanel.Apply()
		{
			// Applying through the interface shares the button path; the sender is not read, so
			// null is passed.
			ApplyButton_Click(null);
		}
		
		#endregion

		//--------------------------------------------------------------

		#region Private Methods

		/// <summary>
		/// Sets the control events.
		/// </summary>
		private void SetControlEvents()
		{
			_view.DefaultButton.Click += DefaultButton_Click;
		}

		/// <summary>
		/// Populates each input control with saved settings.
		/// </summary>
		private void PopulateControls()
		{
			// Works on a copy of the saved assignments, so joystick choices change nothing in
			// Options until Apply.
			_controllerAssignments.Clear();
			foreach(KeyValuePair<string, ControllerAssignment> kvp in Options.InputSettings.ControllerAssignments)
			{
				// Adding then overwriting keeps one entry per device GUID, even if the source
				// holds a key twice.
				if(!_controllerAssignments.ContainsKey(kvp.Key))
				{
					_controllerAssignments.Add(kvp.Key, null);
				}

				_controllerAssignments[kvp.Key] = kvp.Value;
			}

			// Rebuilds every widget from scratch; it is also called after restoring defaults.
			CreateOptionCategories();
		}

		/// <summary>
		/// Refreshes all input controls with saved settings.
		/// </summary>
		private void RefreshControls()
		{
		}

		/// <summary>
		/// Creates the input control widgets.
		/// </summary>
		private void CreateOptionCategories()
		{
			// clear all object lists.
			_optionCategories.Clear();

			// destroy all views.
			_optionsMenuPresenter.DestroyOptionCategoryHeaders();
			// Old widgets are destroyed before new ones are created, so repeated Show calls do not
			// stack duplicate rows.
			_view.DestroyInputOptionButtons();
			_view.DestroyInputOptionSliders();
			_view.DestroyInputFields();
			
			// Creation order sets the on-screen order of categories and the order of
			// _optionCategories passed to SetNavigation.
			CreateInputOptionButtons();
			CreateControllerCategory();
			CreateInputFieldButtons();

			// set navigation after everything is created.
			_view.SetNavigation(_optionCategories);
		}

		/// <summary>
		/// Creates the input option buttons.
		/// </summary>
		private void CreateInputOptionButtons()
		{
			IOptionCategoryHeader header = CreateInputCategoryHeader("OPTIONS_INPUT_MENU_LABEL_GENERAL");
			// The selected index is the position of the saved value within the Quality_OFF_ON
			// descriptions, so the enum order and the order of its attributes must match.
			_toggleRadialMenusButton = CreateInputButton(header, "OPTIONS_INPUT_MENU_BUTTON_TOGGLE_RADIAL_MENUS", Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_OFF_ON)));
			_toggleRadialMenusButton.SelectedIndex = Reflection.GetIndex(Options.InputSettings.ToggleRadialMenus);
			_optionsMenuPresenter.UpdateNavigation(_toggleRadialMenusButton.transform.GetComponent<UnityEngine.UI.Button>());

			_crouchToggleButton = CreateInputButton(header, "OPTIONS_INPUT_MENU_BUTTON_CROUCH_TOGGLE", Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_OFF_ON)));
			_crouchToggleButton.SelectedIndex = Reflection.GetIndex(Options.InputSettings.CrouchToggle);

			_sprintToggleButton = CreateInputButton(header, "OPTIONS_INPUT_MENU_BUTTON_SPRINT_TOGGLE", Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_OFF_ON)));
			_sprintToggleButton.SelectedIndex = Reflection.GetIndex(Options.InputSettings.SprintToggle);

			_autowalkButton = CreateInputButton(header, "OPTIONS_INPUT_MENU_BUTTON_AUTO_WALK", Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_OFF_ON)));
			_autowalkButton.SelectedIndex = Reflection.GetIndex(Options.InputSettings.AutoWalk);

			IOptionCategoryHeader cameraHeader = CreateInputCategoryHeader("OPTIONS_INPUT_MENU_LABEL_CAMERA");
			_smoothnessSlider = CreateInputSlider(cameraHeader, "OPTIONS_INPUT_MENU_BUTTON_SMOOTHNESS");
			// Refresh is called after setting Value so the slider's visuals match the loaded
			// value.
			_smoothnessSlider.Value = Options.InputSettings.MouseSmoothness;
			_smoothnessSlider.Refresh();

			_sensitivitySlider = CreateInputSlider(cameraHeader, "OPTIONS_INPUT_MENU_BUTTON_SENSITIVITY");
			_sensitivitySlider.Value = Options.InputSettings.MouseSensitivity;
			_sensitivitySlider.Refresh();

			_invertYButton = CreateInputButton(cameraHeader, "OPTIONS_INPUT_MENU_BUTTON_INVERT_Y", Reflection.GetAttributes<DescriptionAttribute>(typeof(Quality_OFF_ON)));
			_invertYButton.SelectedIndex = Reflection.GetIndex(Options.InputSettings.InvertY);
		}

		/// <summary>
		/// Creates an input option button.
		/// </summary>
		/// <returns>Returns the created button.</returns>
		/// <param name="header">The option header that the button belongs to.</param>
		/// <param name="name">The text label to display.</param>
		/// <param name="values">The values to populate the option button.</param>
		private IOptionButtonViewAdapter CreateInputButton(IOptionCategoryHeader header, string name, IEnumerable<IOptionElementData> values)
		{
			IOptionButtonViewAdapter button = _view.CreateInputOptionButton(header);
			button.Text = name;
			button.Initialize(values);
			button.Selected += OptionWidget_Selected;
			button.SelectionChanged += OptionWidget_SelectionChanged;
			return button;
		}

		/// <summary>
		/// Creates an input option slider.
		/// </summary>
		/// <returns>Returns the created slider.</returns>
		/// <param name="header">The option header that the button belongs to.</param>
		/// <param name="name">The text label to display.</param>
		private IOptionSliderViewAdapter CreateInputSlider(IOptionCategoryHeader header, string name)
		{
			IOptionSliderViewAdapter slider = _view.CreateInputOptionSlider(header);
			slider.Text = name;
			slider.Selected += OptionWidget_Selected;
			slider.ValueChanged += OptionSlider_ValueChanged;
			return slider;
		}

		/// <summary>
		/// Creates the input field buttons.
		/// </summary>
		private void CreateInputFieldButtons()
		{
			// Only player 0's keyboard and mouse maps are edited on this page.
			Player player = ReInput.players.GetPlayer(0);

			// keyboard-mouse (primary).
			IOptionCategoryHeader controlScheme_KBM = CreateInputCategoryHeader("OPTIONS_INPUT_MENU_LABEL_CONTROL_MAPPING");

			// add controls to each input category
			foreach(InputMapCategory mapCategory in ReInput.mapping.UserAssignableMapCategories)
			{
				InputCategory actionCategory = ReInput.mapping.GetActionCategory(mapCategory.name);
				if(actionCategory == null)
				{
					continue;
				}

				CreateInputCategorySubheader(controlScheme_KBM, LocalizationTerms.GetActionCategoryTerm(mapCategory.name));

				// retrieve controller maps.
				ControllerMap uiMouseMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Mouse, 0, mapCategory.id);
				ControllerMap uiKeyboardMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, mapCategory.id);

				// get input actions for the category and add a row for each
				foreach(InputAction action in ReInput.mapping.UserAssignableActionsInCategory(actionCategory.id, true))
				{
					// The descriptive name is preferred; the internal name is used when it is
					// empty.
					string actionName = string.IsNullOrEmpty(action.descriptiveName) ? action.name : action.descriptiveName;

					if (action.type == InputActionType.Button)
					{
						IOptionInputFieldButtonViewAdapter inputFieldButton = CreateInputFieldControl(controlScheme_KBM, LocalizationTerms.GetActionTerm(actionName));
						CreateInputButton(inputFieldButton, uiKeyboardMap, action.id, ActionElementPredicate);
						CreateInputButton(inputFieldButton, uiMouseMap, action.id, ActionElementPredicate);
						inputFieldButton.SetNavigation();

						// add input field buttons to default button navigation
						Navigation nav = _view.DefaultButton.transform.GetComponent<UnityEngine.UI.Button>().navigation;
						nav.mode = Navigation.Mode.Explicit;
						nav.selectOnUp = inputFieldButton.transform.GetComponent<Selectable>();
						_view.DefaultButton.transform.GetComponent<UnityEngine.UI.Button>().navigation = nav;
					}
					else if(action.type == InputActionType.Axis)
					{
						IOptionInputFieldButtonViewAdapter inputFieldButtonFull = CreateInputFieldControl(controlScheme_KBM, LocalizationTerms.GetActionTerm(actionName));
						// The keyboard slot of a full-axis row is deliberately given a null map,
						// so it shows as a disabled empty cell. Only the mouse slot can bind, and
						// only to axes.
						CreateInputButton(inputFieldButtonFull, null, action.id, AxisRange.Full, AxisActionElementPredicate, false);
						CreateInputButton(inputFieldButtonFull, uiMouseMap, action.id, AxisRange.Full, AxisActionElementPredicate, true);
						inputFieldButtonFull.SetNavigation();

						// With no positive name, the descriptive name gets " +" appended. For
						// example "Move" becomes "Move +", which is then used as a localization
						// term.
						string positiveName = string.IsNullOrEmpty(action.positiveDescriptiveName) ? action.descriptiveName + " +" : action.positiveDescriptiveName;
						IOptionInputFieldButtonViewAdapter inputFieldButtonPositive = CreateInputFieldControl(controlScheme_KBM, LocalizationTerms.GetActionTerm(positiveName));
						CreateInputButton(inputFieldButtonPositive, uiKeyboardMap, action.id, AxisRange.Positive, PositiveActionElementPredicate);
						CreateInputButton(inputFieldButtonPositive, uiMouseMap, action.id, AxisRange.Positive, PositiveActionElementPredicate);
						inputFieldButtonPositive.SetNavigation();

						string negativeName = string.IsNullOrEmpty(action.negativeDescriptiveName) ? action.descriptiveName + " -" : action.negativeDescriptiveName;
						IOptionInputFieldButtonViewAdapter inputFieldButtonNegative = CreateInputFieldControl(controlScheme_KBM, LocalizationTerms.GetActionTerm(negativeName));
						CreateInputButton(inputFieldButtonNegative, uiKeyboardMap, action.id, AxisRange.Negative, NegativeActionElementPredicate);
						CreateInputButton(inputFieldButtonNegative, uiMouseMap, action.id, AxisRange.Negative, NegativeActionElementPredicate);
						inputFieldButtonNegative.SetNavigation();
					}
				}
			}
		}

		/// <summary>
		/// Creates an input category header.
		/// </summary>
		/// <returns>Returns the created header.</returns>
		/// <param name="name">The text label to display.</param>
		private IOptionCategoryHeader CreateInputCategoryHeader(string name)
		{
			IOptionCategoryHeader header = _optionsMenuPresenter.CreateOptionCategoryHeader();
			header.Label.Text = name;
			// The header id is the hash of its localization term, so two headers with the same
			// term get the same id.
			header.Id = name.GetHashCode();
			_optionCategories.Add(header);
			return header;
		}

		/// <summary>
		/// Creates an input sub category header.
		/// </summary>
		/// <returns>Returns the created header.</returns>
		/// <param name="header">Header that owns this subheader.</param>
		/// <param name="name">The text label to display.</param>
		private IInputMapCategoryHeader CreateInputCategorySubheader(IOptionCategoryHeader header, string name)
		{
			IInputMapCategoryHeader subheader = _view.CreateInputCategorySubheader(header);
			subheader.Label.Text = name;
			return subheader;
		}

		/// <summary>
		/// Creates an input field control.
		/// </summary>
		/// <returns>Returns the created control.</returns>
		/// <param name="name">The text label to display.</param>
		private IOptionInputFieldButtonViewAdapter CreateInputFieldControl(IOptionCategoryHeader header, string name)
		{
			IOptionInputFieldButtonViewAdapter control = _view.CreateInputField(header);
			control.Text = name;
			control.Selected += OptionWidget_Selected;
			return control;
		}

		/// <summary>
		/// Create an input button for an <paramref name="inputFieldOptionButton"/>.
		/// </summary>
		/// <returns>The input button - <c>null</c> if error.</returns>
		/// <param name="inputFieldOptionButton">Input field option button.</param>
		/// <param name="controllerMap">Controller map.</param>
		/// <param name="actionId">Action identifier.</param>
		/// <param name="predicate">Predicate.</param>
		private IInputFieldButtonViewAdapter CreateInputButton(IOptionInputFieldButtonViewAdapter inputFieldOptionButton, ControllerMap controllerMap, int actionId, Func<ActionElementMap, int, bool> predicate)
		{
			return CreateInputButton(inputFieldOptionButton, controllerMap, actionId, AxisRange.Full, predicate);
		}

		/// <summary>
		/// Create an input button for an <paramref name="inputFieldOptionButton"/>.
		/// </summary>
		/// <returns>The input button - <c>null</c> if error.</returns>
		/// <param name="inputFieldOptionButton">Input field option button.</param>
		/// <param name="controllerMap">Controller map.</param>
		/// <param name="actionId">Action identifier.</param>
		/// <param name="axisRange">Axis range.</param>
		/// <param name="predicate">Predicate.</param>
		/// <param name="onlyAxes">If set to <c>true</c> only axes.</param>
		private IInputFieldButtonViewAdapter CreateInputButton(IOptionInputFieldButtonViewAdapter inputFieldOptionButton, ControllerMap controllerMap, int actionId, AxisRange axisRange, Func<ActionElementMap, int, bool> predicate, bool onlyAxes = false)
		{
			ActionElementMap actionElementMap = null;

			// Takes the first element map that satisfies the predicate. Any later matches for the
			// same action are not shown.
			if(controllerMap != null)
			{
				foreach(ActionElementMap aem in controllerMap.AllMaps)
				{
					if(predicate(aem, actionId))
					{
						actionElementMap = aem;
						break;
					}
				}
			}

			IInputFieldButtonViewAdapter fieldButton;
			if(actionElementMap != null)
			{
				// A binding counts as assigned only when its element id is 0 or higher and its
				// element name is not "NONE" (any letter case). Cleared bindings have id -1 and
				// show as "..." with the Add type.
				bool assigned = actionElementMap.elementIdentifierId > -1 && !actionElementMap.elementIdentifierName.Equals("NONE", StringComparison.InvariantCultureIgnoreCase);
				fieldButton = inputFieldOptionButton.CreateButton();
				fieldButton.Text = (assigned ? actionElementMap.elementIdentifierName : "...");
				fieldButton.Type = assigned ? InputFieldButtonType.ReassignOrRemove : InputFieldButtonType.Add;
				// The element map id is stored so a later click can find and replace this exact
				// binding rather than add a new one.
				fieldButton.Info = new InputFieldButtonInfo
				{
					ControllerMap = controllerMap,
					ActionId = actionId,
					ActionRange = axisRange,
					ActionElementMapId = actionElementMap.id,
					AllowOnlyAxesMapping = onlyAxes
				};
			}
			else
			{
				fieldButton = inputFieldOptionButton.CreateButton();
				// No map means nothing can be bound. The button is left blank, disabled and
				// without Info, yet it still gets the click handler.
				if(controllerMap != null)
				{
					fieldButton.Text = "...";
					fieldButton.Type = InputFieldButtonType.Add;
					fieldButton.Info = new InputFieldButtonInfo
					{
						ControllerMap = controllerMap,
						ActionId = actionId,
						ActionRange = axisRange,
						AllowOnlyAxesMapping = onlyAxes
					};
				}
				else
				{
					fieldButton.Text = string.Empty;
					fieldButton.Enabled = false;
				}
			}

            fieldButton.Click += InputFieldButton_Click;

			return fieldButton;
		}

		/// <summary>
		/// Creates the controller option category.
		/// </summary>
		private void CreateControllerCategory()
		{
			IOptionCategoryHeader controllersHeader = CreateInputCategoryHeader("OPTIONS_INPUT_MENU_LABEL_CONTROLLERS");

			IEnumerable<IOptionElementData> values = Reflection.GetAttributes<DescriptionAttribute>(typeof(AssignedPlayer));
			IOptionButtonViewAdapter kbmPlayerButton = CreateInputButton(controllersHeader, "OPTIONS_INPUT_MENU_BUTTON_KEYBOARD_MOUSE", values);
			kbmPlayerButton.SelectedIndex = Reflection.GetIndex(AssignedPlayer.P1);
			// Keyboard and mouse are always shown as belonging to P1 and cannot be changed here.
			kbmPlayerButton.Enabled = false;

			Joystick[] joysticks = ReInput.controllers.GetJoysticks();
			_joystickIndexOffset = 0;
			// When the current player's id is 1 and more than one joystick is connected, the None
			// choice is removed from every joystick button.
			if(_optionsMenuPresenter.CurrentPlayerInput.id == 1 && joysticks.Length > 1)
			{
				// The filter is lazy, so it is applied each time a joystick button reads the
				// values.
				values = values.Where(x => x.Text != "ASSIGNED_PLAYER_NONE");
				_joystickIndexOffset = 1;
			}
			for(int i = 0; i < joysticks.Length; i++)
			{
				Joystick joy = joysticks[i];
				string deviceId = joy.deviceInstanceGuid.ToString();
				
				IOptionButtonViewAdapter joyPlayerButton = CreateInputButton(controllersHeader, joy.name, values);
				JoystickOptionButton joystickPlayerButton = new JoystickOptionButton(joyPlayerButton, deviceId);
				joystickPlayerButton.SelectionChanged += JoystickOptionButton_SelectionChanged;

				AssignedPlayer assignedPlayer = AssignedPlayer.None;
				if(_controllerAssignments.TryGetValue(deviceId, out ControllerAssignment assignment))
				{
					// Saved player ids are zero-based and the enum has None at 0. For example,
					// PlayerId 0 gives P1 (1) and PlayerId 1 gives P2 (2).
					assignedPlayer = (AssignedPlayer)(assignment.PlayerId + 1);
				}
				joystickPlayerButton.SelectedIndex = Math.Max(0, Reflection.GetIndex(assignedPlayer) - _joystickIndexOffset);

				// With a single joystick and a current player id of 1, that joystick's assignment
				// is locked.
				if(joysticks.Length == 1 && _optionsMenuPresenter.CurrentPlayerInput.id == 1)
				{
					joyPlayerButton.Enabled = false;
				}
			}

			IOptionCategoryHeader controllerMappingHeader = CreateInputCategoryHeader("OPTIONS_INPUT_MENU_LABEL_CONTROLLER_MAPPING");
			// The layout image is selectable only so focusing it scrolls the view.
			_view.CreateControllerLayoutImage(controllerMappingHeader).Selected += OptionWidget_Selected;
		}
		
		//--------------------------------------------------------------

		#region Button Events

		/// <summary>
		/// Button::Click - Applies the settings.
		/// </summary>
		/// <param name="sender">The sender.</param>
		private void ApplyButton_Click(object sender)
		{
			// Each cast assumes the button's SelectedIndex equals the Quality_OFF_ON value, in the
			// same order it was populated in.
			Options.InputSettings.ToggleRadialMenus = (Quality_OFF_ON)_toggleRadialMenusButton.SelectedIndex;
			Options.InputSettings.CrouchToggle = (Quality_OFF_ON)_crouchToggleButton.SelectedIndex;
			Options.InputSettings.SprintToggle = (Quality_OFF_ON)_sprintToggleButton.SelectedIndex;
			Options.InputSettings.AutoWalk = (Quality_OFF_ON)_autowalkButton.SelectedIndex;

			// camera
			Options.InputSettings.MouseSmoothness = _smoothnessSlider.Value;
			Options.InputSettings.MouseSensitivity = _sensitivitySlider.Value;
			Options.InputSettings.InvertY = (Quality_OFF_ON)_invertYButton.SelectedIndex;

			// controllers
			Options.InputSettings.ControllerAssignments = new Dictionary<string, ControllerAssignment>(_controllerAssignments);

			_optionsMenuPresenter.Save();
		}

		/// <summary>
		/// Button::Click - Resets the settings to default.
		/// </summary>
		/// <param name="sender">The sender.</param>
		private void DefaultButton_Click(object sender)
		{
			DialogueBox.Show(ReInput.players.GetPlayer(0), "OPTIONS_INPUT_MENU_DB_RESET_TITLE", "OPTIONS_INPUT_MENU_DB_RESET_DESC", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base).Accept += () =>
			{
				// Defaults are saved and reloaded first, so that PopulateControls reads the
				// default values.
				LoadDefaults();
				PopulateControls();
				// Marks the settings dirty and then clears the flag again. This leaves them clean,
				// because the defaults are already saved.
				_optionsMenuPresenter.SetDirtySettings();
				_optionsMenuPresenter.ResetDirtySettings();
			};
		}

		/// <summary>
		/// Sets the scroll value, when an element receives focus.
		/// </summary>
		/// <param name="widget">Selected widget.</param>
		private void OptionWidget_Selected(ISelectableViewAdapter widget)
		{
			_view.Scrollview.FocusElement(widget.transform);
		}

		/// <summary>
		/// Options the widget selection changed.
		/// </summary>
		/// <param name="widget">Widget.</param>
		private void OptionWidget_SelectionChanged(IOptionWidgetViewAdapter widget)
		{
			_optionsMenuPresenter.SetDirtySettings();
		}

		/// <summary>
		/// Options the slider value changed.
		/// </summary>
		/// <param name="value">Current value.</param>
		private void OptionSlider_ValueChanged(float value)
		{
			_optionsMenuPresenter.SetDirtySettings();
		}

		/// <summary>
		/// Joystick option button selection changed.
		/// </summary>
		/// <param name="button">Button.</param>
		private void JoystickOptionButton_SelectionChanged(IOptionButtonViewAdapter button)
		{
			JoystickOptionButton joystickButton = button as JoystickOptionButton;
			if(joystickButton == null)
			{
				return;
			}

			// refresh the controllers, by checking each one if the id matches.
			Joystick joystick = ReInput.controllers.Joysticks.FirstOrDefault_NonAlloc((joy, arg) => joy.isConnected && joy.deviceInstanceGuid.ToString() == arg, joystickButton.DeviceInstanceId);
			if(joystick == null)
			{
				Debug.LogError("JoystickOptionButton_SelectionChanged:: No matching joystick found for [" + joystickButton.Text + "].");
				return;
			}

			// Relies on the index lining up with the AssignedPlayer order None, P1, P2.
			AssignedPlayer playerSelection = (AssignedPlayer)(button.SelectedIndex + _joystickIndexOffset);
			if(playerSelection == AssignedPlayer.None)
			{
				UnassignController(joystick.id);
				return;
			}

			// Converts back to a zero-based player id, so P1 (1) gives 0 and P2 (2) gives 1.
			int playerValue = (int)playerSelection - 1;
			AssignController(playerValue, joystick.id);
		}

		/// <summary>
		/// Input field button::Click - Shows a dialogue prompt that sets the input mapping for this input field.
		/// </summary>
		/// <param name="sender">The sender.</param>
		private void InputFieldButton_Click(object sender)
		{
			IInputFieldButtonViewAdapter inputFieldButton = sender as IInputFieldButtonViewAdapter;
			if(inputFieldButton == null)
			{
				return;
			}

			// ignore clicks while a dialogue box is open.
			if(_dialogue != null)
			{
				return;
			}
			
			InputMapper.Context context = new InputMapper.Context();
			context.controllerMap = inputFieldButton.Info.ControllerMap;
			context.actionId = inputFieldButton.Info.ActionId;
			context.actionRange = inputFieldButton.Info.ActionRange;
			// For a button created without a binding, the id is the default and the lookup may
			// find nothing, in which case the mapper adds a new binding instead of replacing one.
			context.actionElementMapToReplace = inputFieldButton.Info.ControllerMap.GetElementMap(inputFieldButton.Info.ActionElementMapId);
			bool allowOnlyAxes = inputFieldButton.Info.AllowOnlyAxesMapping;
			// This sets the shared mapper options, so it must happen before Start on every click;
			// otherwise the previous row's setting would carry over.
			InputMapper.Default.options.allowButtons = !allowOnlyAxes;

			// Kept so the mapped event knows which button to update and where to return focus.
			_currentButton = inputFieldButton;
			switch(_currentButton.Type)
			{
				case InputFieldButtonType.Add:
					StartMapping(context, allowOnlyAxes);
					break;
				case InputFieldButtonType.ReassignOrRemove:
					DialogueBoxViewAdapter dialogue;
					dialogue = DialogueBox.Show(ReInput.players.GetPlayer(0), "OPTIONS_INPUT_MENU_DB_REASSIGN_TITLE", "OPTIONS_INPUT_MENU_DB_REASSIGN_DESC", "OPTIONS_INPUT_MENU_DB_BUTTON_REASSIGN", "OPTIONS_INPUT_MENU_DB_BUTTON_REMOVE", "OPTIONS_INPUT_MENU_DB_BUTTON_CANCEL", DialogueIcon.None, DialogueType.Base);
					dialogue.Accept += () => StartMapping(context, allowOnlyAxes);
					dialogue.Decline += () => 
					{
						// Removing does not go through the mapper, so focus is restored and the
						// current button is cleared here rather than in EndMapping.
						ClearMapping(inputFieldButton);

						_currentButton.Select();
						_currentButton = null;
					};
					break;
			}
		}

		#endregion
		
		/// <summary>
		/// Starts the input mapping.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="allowOnlyAxes">Allow only axes.</param>
		private void StartMapping(InputMapper.Context context, bool allowOnlyAxes)
		{
			string message = GetRemappingDialogueMessage(context.controllerMap.controllerType, allowOnlyAxes);
			// The dialogue has no buttons. It is closed only by EndMapping when the mapper stops,
			// is cancelled or fails.
			_dialogue = DialogueBox.Show(ReInput.players.GetPlayer(0), "OPTIONS_INPUT_MENU_DB_ASSIGN_TITLE", message, DialogueButton.None, DialogueIcon.None, DialogueType.Base);
			// The mapper raises StartedEvent, which starts the countdown. That countdown reads
			// _dialogue, so the dialogue must exist before this call.
			InputMapper.Default.Start(context);
		}

		/// <summary>
		/// Clears the mapping.
		/// </summary>
		/// <param name="inputFieldButton">Input field button.</param>
		private void ClearMapping(IInputFieldButtonViewAdapter inputFieldButton)
		{
			ActionElementMap aem = inputFieldButton.Info.ControllerMap.GetElementMap(inputFieldButton.Info.ActionElementMapId);
			// The text and type are updated only if the replace succeeded, so the button never
			// claims a state the map does not hold.
			if(ClearElementMapAssignment(aem))
			{
				inputFieldButton.Text = "...";
				inputFieldButton.Type = InputFieldButtonType.Add;
				// update all other controls with assignment
				ClearMatchingElementMapsFromControllers(aem);
				_optionsMenuPresenter.SetDirtySettings();
			}
		}

		/// <summary>
		/// Starts the mapping.
		/// </summary>
		private void BeginRemapping()
		{
			// The coroutine handle is kept so EndMapping can stop the countdown.
			_timeoutSequence = Timing.RunCoroutine(InputMapper_TimeoutSequence());

			// if remapping with keyboard, disable all gameplay maps - this will route key inputs to the actual UI elements.
			RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer(0), false, 8);
		}
		
		/// <summary>
		/// Ends the mapping.
		/// </summary>
		private void EndMapping()
		{
			// kill the timeout sequence if it's running.
			if(_timeoutSequence.IsRunning)
			{
				Timing.KillCoroutines(_timeoutSequence);
			}
			
			// tear down the dialogue box.
			if(_dialogue != null)
			{
				_dialogue.Destroy();
				_dialogue = null;
			}
			
			// give focus back to the caller.
			if(_currentButton != null)
			{
				_currentButton.Select();
				_currentButton = null;
			}
			
			// enable edit maps again so InputAction events take place.
			RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer(0), true, 8);
		}

		/// <summary>
		/// Remaps the action assignment for the matching updated element map assignment in each controller.
		/// </summary>
		/// <param name="newActionElementMap">New action element map.</param>
		private void RemapMatchingElementMapsInControllers(ActionElementMap newActionElementMap)
		{
			// Built once and reused, changing only elementMapId per target. The last argument is
			// false, unlike the values copied from the new binding.
			ElementAssignment assignment = new ElementAssignment(newActionElementMap.controllerMap.controllerType, newActionElementMap.elementType, newActionElementMap.elementIdentifierId, newActionElementMap.axisRange, newActionElementMap.keyCode, newActionElementMap.modifierKeyFlags, newActionElementMap.actionId, newActionElementMap.axisContribution, false);
			foreach(ControllerMap cm in newActionElementMap.controllerMap.player.controllers.maps.GetAllMaps(newActionElementMap.controllerMap.controllerType))
			{
				// Copies the new binding into every map of the same controller type and player.
				// Maps already on the same element are skipped, and only bindings with the same
				// pole are touched, so the positive and negative halves of an axis stay separate.
				foreach(ActionElementMap aem in cm.GetElementMapsWithAction(newActionElementMap.actionId).Where(aem => aem.elementIdentifierId != newActionElementMap.elementIdentifierId && aem.axisContribution == newActionElementMap.axisContribution))
				{
					assignment.elementMapId = aem.id;
					cm.ReplaceElementMap(assignment, out ActionElementMap dump);
				}
			}
		}
		
		/// <summary>
		/// Removes the matching element maps from all controllers.
		/// </summary>
		/// <param name="removedActionElementMap">Removed action element map.</param>
		private void ClearMatchingElementMapsFromControllers(ActionElementMap removedActionElementMap)
		{
			foreach(ControllerMap cm in removedActionElementMap.controllerMap.player.controllers.maps.GetAllMaps().Where(map => map.controllerType == removedActionElementMap.controllerMap.controllerType))
			{
				// Bindings whose element id is 0 are left alone. Only bindings of the same action
				// and pole are cleared.
				foreach(ActionElementMap aem in cm.GetElementMapsWithAction(removedActionElementMap.actionId).Where(aem => aem.elementIdentifierId != 0 && aem.axisContribution == removedActionElementMap.axisContribution))
				{
					ClearElementMapAssignment(aem);
				}
			}
		}

		/// <summary>
		/// Clears the specified action element map assignment. This is because it's removed within each controller.
		/// </summary>
		/// <returns><c>true</c>, if element map assignment was cleared, <c>false</c> otherwise.</returns>
		/// <param name="actionElementMap">Action element map.</param>
		private bool ClearElementMapAssignment(ActionElementMap actionElementMap)
		{
			// A binding is cleared by replacing it with element id -1 and no key, not by deleting
			// it. The slot keeps its id, so the row can be re-bound through the same element map.
			ElementAssignment replacer = new ElementAssignment(actionElementMap.controllerMap.controllerType, actionElementMap.elementType, -1, actionElementMap.axisRange, KeyCode.None, ModifierKeyFlags.None, actionElementMap.actionId, actionElementMap.axisContribution, false);
			replacer.elementMapId = actionElementMap.id;
			return actionElementMap.controllerMap.ReplaceElementMap(replacer, out ActionElementMap dump);
		}

		/// <summary>
		/// Loads the default settings.
		/// </summary>
		private void LoadDefaults()
		{
			Player player = ReInput.players.GetPlayer(0);

			// Only mouse and keyboard maps are reset; joystick maps keep their current bindings.
			player.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
			player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);

			// Fresh settings are saved and then loaded, so Options holds exactly what is now on
			// disk.
			Options.InputSettings = new InputSettings();
			Options.Save();
			Options.Load();
		}

		private void AssignController(int playerId, int controllerId)
		{
			Joystick joystick = ReInput.controllers.GetJoystick(controllerId);
			if(joystick == null)
			{
				Debug.LogError("Something went wrong. Controller id not found. Disconnected?");
				return;
			}

			ControllerAssignment assignment = new ControllerAssignment();
			assignment.ControllerName = joystick.name;
			assignment.ControllerGuid = joystick.deviceInstanceGuid.ToString();
			assignment.PlayerId = playerId;

			// One entry per device GUID: choosing again overwrites the earlier player.
			if(!_controllerAssignments.ContainsKey(assignment.ControllerGuid))
			{
				_controllerAssignments.Add(assignment.ControllerGuid, null);
			}

			_controllerAssignments[assignment.ControllerGuid] = assignment;
		}

		private void UnassignController(int controllerId)
		{
			Joystick joystick = ReInput.controllers.GetJoystick(controllerId);
			if(joystick == null)
			{
				Debug.LogError("Something went wrong. Controller id not found. Disconnected?");
				return;
			}

			// Removing the entry is how None is stored; a missing key reads back as None.
			_controllerAssignments.Remove(joystick.deviceInstanceGuid.ToString());
		}

		#region InputMapper Events

		private void InputMapper_Started(InputMapper.StartedEventData eventData)
		{
			BeginRemapping();
		}

		private void InputMapper_Stopped(InputMapper.StoppedEventData eventData)
		{
			EndMapping();
		}

		private void InputMapper_Cancelled(InputMapper.CanceledEventData eventData)
		{
			EndMapping();
		}

		private void InputMapper_Error(InputMapper.ErrorEventData eventData)
		{
			EndMapping();
		}

		/// <summary>
		/// Nothing is done here; ending the mapping is left to the other mapper events.
		/// </summary>
		private void InputMapper_TimedOut(InputMapper.TimedOutEventData eventData)
		{
		}

		private void InputMapper_InputMapped(InputMapper.InputMappedEventData eventData)
		{
			// Updates the clicked button in place instead of rebuilding the page, and stores the
			// new map id so a later remove targets this binding.
			_currentButton.Text = eventData.actionElementMap.elementIdentifierName;
			_currentButton.Type = InputFieldButtonType.ReassignOrRemove;
			_currentButton.Info.ActionElementMapId = eventData.actionElementMap.id;
			// Marks that live maps changed, which makes Hide reload options.
			_dirtyMappings = true;
			_optionsMenuPresenter.SetDirtySettings();

			// Runs after the button update, so the clicked row shows the new key even if mirroring
			// to other maps changes nothing.
			RemapMatchingElementMapsInControllers(eventData.actionElementMap);
		}

		/// <summary>
		/// Predicate for ActionElementMaps to filter whether the ActionElementMap matches the specified action id.
		/// </summary>
		/// <param name="actionElementMap">Action element map.</param>
		/// <param name="actionId">Action identifier.</param>
		public bool ActionElementPredicate(ActionElementMap actionElementMap, int actionId)
		{
			return actionElementMap != null && actionElementMap.actionId == actionId;
		}

		/// <summary>
		/// Predicate for ActionElementMaps to filter whether the ActionElementMap matches the specified action id and full axes only.
		/// </summary>
		/// <param name="actionElementMap">Action element map.</param>
		/// <param name="actionId">Action identifier.</param>
		public bool AxisActionElementPredicate(ActionElementMap actionElementMap, int actionId)
		{
			// Full-axis rows accept only non-button elements that are not split axes.
			return actionElementMap != null
				&& actionElementMap.actionId == actionId
			    && actionElementMap.elementType != ControllerElementType.Button
			    && actionElementMap.axisType != AxisType.Split;
		}

		/// <summary>
		/// Predicate for ActionElementMaps to filter whether the ActionElementMap matches the specified action id and positive axis range.
		/// </summary>
		/// <param name="actionElementMap">Action element map.</param>
		/// <param name="actionId">Action identifier.</param>
		public bool PositiveActionElementPredicate(ActionElementMap actionElementMap, int actionId)
		{
			// Positive rows accept split or button-driven halves, never normal full axes, and only
			// where the contribution is positive.
			return actionElementMap != null
			    && actionElementMap.actionId == actionId
			    && actionElementMap.axisType != AxisType.Normal
			    && actionElementMap.axisContribution == Pole.Positive;
		}

		/// <summary>
		/// Predicate for ActionElementMaps to filter whether the ActionElementMap matches the specified action id and negative axis range.
		/// </summary>
		/// <param name="actionElementMap">Action element map.</param>
		/// <param name="actionId">Action identifier.</param>
		public bool NegativeActionElementPredicate(ActionElementMap actionElementMap, int actionId)
		{
			return actionElementMap != null
				&& actionElementMap.actionId == actionId
			    && actionElementMap.axisType != AxisType.Normal
				&& actionElementMap.axisContribution == Pole.Negative;
		}

		/// <summary>
		/// Occurs when a conflict is found with the previous assignment.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private void InputMapper_ConflictFound(InputMapper.ConflictFoundEventData eventData)
		{
			Debug.LogError("InputMenu::InputMapper_ConflictFound::");
			// reject the conflict
			eventData.responseCallback(InputMapper.ConflictResponse.Cancel);
			eventData.inputMapper.Stop();
			string message = Localization.GetLanguageHandler().Localize("OPTIONS_INPUT_MENU_DB_CONFLICT_DESC", new string[] { eventData.assignment.elementDisplayName, eventData.assignment.action.descriptiveName });
			// Only the first conflict is named in the message, even if there are several.
			ElementAssignmentConflictInfo conflicts = eventData.conflicts.FirstOrDefault_NonAlloc();
			// Appends the clashing element and action in brackets after the localized text, for
			// example "...[Space - Jump]".
			message += "[" + conflicts.elementDisplayName + " - " + conflicts.action.descriptiveName + "]";
			DialogueBox.Show(ReInput.players.GetPlayer(0), "OPTIONS_INPUT_MENU_DB_CONFLICT_TITLE", message, DialogueButton.Ok, DialogueIcon.None, DialogueType.Base);
		}

		/// <summary>
		/// Gets the remapping dialogue message.
		/// </summary>
		/// <returns>Returns the remapping dialogue message.</returns>
		/// <param name="controllerType">Controller type.</param>
		/// <param name="onlyAxesAllowed">If set to <c>true</c> only axes allowed.</param>
		private string GetRemappingDialogueMessage(ControllerType controllerType, bool onlyAxesAllowed)
		{
			// Mouse messages depend on whether only axes are allowed; keyboard always asks for any
			// key. Other controller types get the generic message.
			switch(controllerType)
			{
				case ControllerType.Mouse:
					return onlyAxesAllowed ? "OPTIONS_INPUT_MENU_DB_ASSIGN_DESC_AXIS" : "OPTIONS_INPUT_MENU_DB_ASSIGN_DESC_MOUSE_BUTTON_OR_AXIS";
				case ControllerType.Keyboard:
					return "OPTIONS_INPUT_MENU_DB_ASSIGN_DESC_ANY_KEY";
			}

			return "OPTIONS_INPUT_MENU_DB_ASSIGN_DESC_BUTTON_OR_AXIS";
		}

		#endregion

		#region Timeout

		/// <summary>
		/// Updates the timeout countdown of any running dialogue box.
		/// </summary>
		private IEnumerator<float> InputMapper_TimeoutSequence()
		{
			// The base text is captured once, so the countdown replaces itself each frame instead
			// of piling up.
			string message = _dialogue.Message.Text;
			while(true)
			{
				// For example, 3.2 seconds remaining shows "(4)".
				_dialogue.Message.Text = $"{message} ({Mathf.CeilToInt(InputMapper.Default.timeRemaining)})";
				// Yields every frame until EndMapping kills it.
				yield return 0f;
			}
		}

		#endregion

		/// <summary>
		/// Gets the player.
		/// </summary>
		/// <returns>The player.</returns>
		/// <param name="value">Value.</param>
		private Player GetPlayer(AssignedPlayer value)
		{
			// P1 and P2 map to indexes 0 and 1. An index error is logged and returns null, as does
			// None.
			try
			{
				switch(value)
				{
					case AssignedPlayer.P1:
						return RewiredUtilities.Players[0];
					case AssignedPlayer.P2:
						return RewiredUtilities.Players[1];
				}
			}
			catch(IndexOutOfRangeException ex)
			{
				Debug.LogException(ex);
				return null;
			}

			return null;
		}
		
		#endregion
	}
}
