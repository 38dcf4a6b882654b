/*
 * A single dialogue window that builds its buttons from a DialogueButton set, links them for
 * controller navigation, and turns clicks and the back action into Accept, Decline or Cancel
 * events. Each of the three events also destroys the window, and destruction unhooks the input
 * delegates, the controller focus and all event subscribers. Opening and closing are announced by
 * a pair of DialogueOpenedEvent raises in Start and OnDestroy. DialogueBox calls SetIcon, SetType,
 * SetButtons and SetInput right after instantiating it.
 */
using Prinelix.Events;
using Prinelix.Utilities;
using Prinelix.Utilities.UGUI;
using Renmelia;
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    public class DialogueBoxViewAdapter : MenuViewAdapterBase
    {
        [SerializeField]
        private TMPLabelButtonViewAdapter _dialogueButtonPrefab;
        [SerializeField]
        private GameObject _dialogueButtonContainer;
        public TMPLabelViewAdapter Title;
        public UImageViewAdapter TitleHeaderImage;
        public TMPLabelViewAdapter Message;
        public TMPInputFieldViewAdapter InputField;
        public string Action1;
        public string Action2;
        public string Action3;

        public event EmptyEventHandler Accept;

        protected virtual void OnAccept(object sender)
        {
            Accept?.Invoke();
        }

        public event EmptyEventHandler Decline;

        protected virtual void OnDecline(object sender)
        {
            Decline?.Invoke();
        }

        public event EmptyEventHandler Cancel;

        protected virtual void OnCancel(object sender)
        {
            Cancel?.Invoke();
        }

        private DialogueType _dialogueType;
        private DialogueButton _dialogueButtons;
        /// <summary>
        /// Buttons created by this view, in creation order; the back handler relies on the last
        /// entry.
        /// </summary>
        private List<TMPLabelButtonViewAdapter> _buttons = new List<TMPLabelButtonViewAdapter>();

        public override bool Active
        {
            get
            {
                // Reports active until the game object is destroyed, whether or not it is
                // currently shown.
                return !gameObject.IsNullOrDestroyed();
            }
        }

        public override IButtonViewAdapter GetFirstButton()
        {
            return _buttons.FirstOrDefault_NonAlloc();
        }

        public override void SelectFirstButton()
        {
            // With no joystick, a visible input field takes focus first so the keyboard can type
            // straight away; otherwise the base selection runs.
            if (!RewiredUtilities.HasJoysticks() && InputField.gameObject.activeSelf)
            {
                InputField.Select();
                return;
            }
            base.SelectFirstButton();
        }

        private void Awake()
        {
            // Every button outcome closes the dialogue, since all three events carry Destroy.
            Accept += Destroy;
            Decline += Destroy;
            Cancel += Destroy;
        }

        private void Start()
        {
            // The player id comes from the Rewired player matched to Input, falling back to
            // Input.id; in client mode it is forced to 1.
            int currentId = RewiredUtilities.GetPlayerFromInput(Input)?.Id ?? Input.id;
            if (Game.Mode.IsClient()) currentId = 1;

            // Paired with the false event raised in OnDestroy.
            EventManager.RaiseEvent(new DialogueOpenedEvent(currentId, true));

            ControllerFocus.Instance?.Subscribe(this);
            SelectFirstButton();
        }

        private void OnDestroy()
        {
            int currentId = RewiredUtilities.GetPlayerFromInput(Input)?.Id ?? Input.id;
            if (Game.Mode.IsClient()) currentId = 1;

            EventManager.RaiseEvent(new DialogueOpenedEvent(currentId, false));

            ControllerFocus.Instance?.Unsubscribe(this);

            // Removes the two delegates SetInput added for actions 31 and 39; the null check
            // covers a dialogue destroyed before SetInput ran.
            Input?.RemoveInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 31);
            Input?.RemoveInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 39);

            // Clearing the events drops every subscriber, so the destroyed view holds no outside
            // handlers.
            Accept = null;
            Decline = null;
            Cancel = null;
        }

        public void Destroy()
        {
            gameObject.Destroy();
        }

        public override void SetInput(Rewired.Player input)
        {
            base.SetInput(input);

            // Both actions 31 and 39 route to the back handler, which clicks the last button.
            Input.AddInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 31);
            Input.AddInputEventDelegate(Rewired_BackButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 39);
        }

        public void SetType(DialogueType type)
        {
            _dialogueType = type;
            // Every type takes the default branch, which shows the input field only for
            // DialogueType.Input.
            switch (_dialogueType)
            {
                default:
                    var input = (_dialogueType == DialogueType.Input) ? true : false;
                    InputField.gameObject.SetActive(input);
                    break;
            }

            // Reselects because showing or hiding the input field changes what SelectFirstButton
            // picks.
            SelectFirstButton();
        }

        public void SetIcon(DialogueIcon icon)
        {
            // Only Warning recolors the title and header red; every other icon keeps the prefab's
            // colors.
            switch (icon)
            {
                case DialogueIcon.Warning:
                    Title.Color = UGUIColor.TEXT_RED;
                    TitleHeaderImage.Color = UGUIColor.TEXT_RED;
                    break;
                default:
                    break;
            }
        }

        public void SetButtons(DialogueButton buttons)
        {
            // Clearing first keeps repeated calls from stacking buttons.
            DestroyButtons();

            _dialogueButtons = buttons;
            switch (_dialogueButtons)
            {
                // In the standard sets the first button raises Accept, the second Decline, and a
                // third, in YesNoCancel only, raises Cancel.
                case DialogueButton.Ok:
                    var ok = CreateButton();
                    ok.Click += OnAccept;
                    ok.Text = "BUTTON_OK";
                    break;
                case DialogueButton.OkCancel:
                    var accept = CreateButton();
                    accept.Click += OnAccept;
                    accept.Text = "BUTTON_OK";

                    var cancel = CreateButton();
                    cancel.Click += OnDecline;
                    cancel.Text = "BUTTON_CANCEL";
                    break;
                case DialogueButton.YesNo:
                    var yes = CreateButton();
                    yes.Click += OnAccept;
                    yes.Text = "BUTTON_YES";

                    var no = CreateButton();
                    no.Click += OnDecline;
                    no.Text = "BUTTON_NO";
                    break;
                case DialogueButton.YesNoCancel:
                    var yesButton = CreateButton();
                    yesButton.Click += OnAccept;
                    yesButton.Text = "BUTTON_YES";

                    var noButton = CreateButton();
                    noButton.Click += OnDecline;
                    noButton.Text = "BUTTON_NO";

                    var cancelButton = CreateButton();
                    cancelButton.Click += OnCancel;
                    cancelButton.Text = "BUTTON_CANCEL";
                    break;
                case DialogueButton.Custom:
                    // Each non-empty action adds a button bound to a fixed event, so positions can
                    // shift: with Action1 "A", Action2 empty and Action3 "C", two buttons appear
                    // and the second raises Cancel.
                    if (!string.IsNullOrEmpty(Action1))
                    {
                        var action1Button = CreateButton();
                        action1Button.Click += OnAccept;
                        action1Button.Text = Action1;
                    }

                    if (!string.IsNullOrEmpty(Action2))
                    {
                        var action2Button = CreateButton();
                        action2Button.Click += OnDecline;
                        action2Button.Text = Action2;
                    }

                    if (!string.IsNullOrEmpty(Action3))
                    {
                        var action3Button = CreateButton();
                        action3Button.Click += OnCancel;
                        action3Button.Text = Action3;
                    }
                    break;
                case DialogueButton.None:
                    // None leaves the view with no buttons, since DestroyButtons already ran, and
                    // skips navigation.
                    return;
            }

            SetNavigation();
        }

        private void SetNavigation()
        {
            // Buttons are read from the container's children in hierarchy order, which matches
            // creation order because SetParent appends each one as the last child.
            var buttons = _dialogueButtonContainer.transform.GetComponentsInChildren<TMPLabelButtonViewAdapter>();

            // With the input field showing, down from the field leads to the first button and up
            // from every button leads back to the field.
            if (InputField.gameObject.activeSelf)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    var button = buttons[i];
                    if (i == 0)
                    {
                        InputField.transform.SetNavigation(NavigationDirection.Down, button.transform);
                    }

                    button.transform.SetNavigation(NavigationDirection.Up, InputField.transform);
                }
            }

            // Left and right link neighbours without wrapping: with three buttons, 0 goes right to
            // 1, 1 goes left to 0 and right to 2, and 2 goes left to 1.
            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];

                if ((i - 1) >= 0)
                {
                    var left = buttons[i - 1];

                    button.SetNavigation(NavigationDirection.Left, left);
                }

                if ((i + 1) < buttons.Length)
                {
                    var right = buttons[i + 1];

                    button.SetNavigation(NavigationDirection.Right, right);
                }
            }
        }

        /// <summary>
        /// Records each button in _buttons so DestroyButtons and the back handler can reach it.
        /// </summary>
        private ILabelButtonViewAdapter CreateButton()
        {
            var pointer = Instantiate(_dialogueButtonPrefab);
            pointer.transform.SetParent(_dialogueButtonContainer.transform, false);

            _buttons.Add(pointer);

            return pointer;
        }

        private void DestroyButtons()
        {
            // Destroys only the buttons tracked in _buttons, then empties the list.
            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].gameObject.Destroy();
            }
            _buttons.Clear();
        }

        private void Rewired_BackButtonPressed(InputActionEventData data)
        {
            // Clicking the last button raises Accept for Ok, Decline for OkCancel and YesNo, and
            // Cancel for YesNoCancel; Custom and None ignore the back action.
            switch (_dialogueButtons)
            {
                case DialogueButton.Ok:
                case DialogueButton.OkCancel:
                    // The last button is Ok for Ok and Cancel for OkCancel.
                    _buttons[_buttons.Count - 1].PerformClick();
                    break;
                case DialogueButton.YesNo:
                case DialogueButton.YesNoCancel:
                    // The last button is No for YesNo and Cancel for YesNoCancel.
                    _buttons[_buttons.Count - 1].PerformClick();
                    break;
                default:
                    break;
            }
        }
    }
}
