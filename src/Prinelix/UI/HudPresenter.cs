/*
 * Drives one player's in-game HUD: the crosshair, the name of the object the raycaster points at,
 * and a list of input prompts for the actions available on it. SetPlayer wires the presenter to
 * the player's movement, raycaster, interacter and crafter events and collects three game action
 * providers. SetPlayer must run before Start, because Start refreshes through the raycaster.
 * Entering an object rebuilds the prompt list from pooled elements, while leaving it or starting
 * to place a crafted item fades the group out and resets it. An options event re-reads the
 * settings through Refresh, and Suspend either clears the HUD or shows it again through Refresh.
 */
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Language;
using Prinelix.Utilities;

namespace Prinelix.UI
{
    public class HudPresenter : ControllerBase, INeedPlayerComponent, IRefresh
    {
        /// <summary>
        /// Idle crosshair scale. Interaction grows the cursor from this value, and finishing
        /// restores it.
        /// </summary>
        private const float DEFAULT_CROSSHAIR_SCALE = 0.3f;

        [SerializeField] private HudViewAdapterBase _view = null;

        private IPlayer _player = null;
        private Raycaster _raycaster = null;
        private Interacter _interacter = null;
        private Crafter _crafter = null;

        private bool _showCursor = false;
        private bool _showAction = false;
        /// <summary>
        /// While true, Select ignores new targets, and Suspend has already cleared the HUD.
        /// </summary>
        private bool _suspended = false;

        /// <summary>
        /// Sources of the actions listed for a target, queried in insertion order: holder,
        /// interacter, then storage menu.
        /// </summary>
        private readonly System.Collections.Generic.List<IGameActionProvider> _gameActionProviders = new System.Collections.Generic.List<IGameActionProvider>();

        /// <summary>
        /// Pool of hidden prompt elements parked under the pooled container. Elements move back and
        /// forth between this stack and _activeActionElements.
        /// </summary>
        private System.Collections.Generic.Stack<ActionHudElementViewAdapterBase> _actionElementStack = new System.Collections.Generic.Stack<ActionHudElementViewAdapterBase>();

        private System.Collections.Generic.List<ActionHudElementViewAdapterBase> _activeActionElements = new System.Collections.Generic.List<ActionHudElementViewAdapterBase>();

        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        public void Start()
        {
            // Falls back to the null view so that later view calls reach the null adapter instead
            // of a null reference.
            if (_view == null)
            {
                Debug.LogError(GetType().Name + ":: No view component assigned!");
                _view = NullHudViewAdapter.Instance;
            }

            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);

            LoadOptions();
            Reset();
        }

        public override void SetView(ViewAdapterBase view)
        {
            _view = view as HudViewAdapterBase;
            if (_view == null)
            {
                Debug.LogError(GetType().Name + ":: No view component assigned!");
                _view = NullHudViewAdapter.Instance;
                return;
            }
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _player.Movement.ClimbChanged += PlayerMovement_ClimbChanged;

            _raycaster = _player.GameInput.Raycaster;
            _raycaster.EnterObject += Raycaster_EnterObject;
            _raycaster.LeaveObject += Raycaster_LeaveObject;

            _interacter = _player.GameInput.Interacter;
            _interacter.InteractingEnabled += Interacter_InteractingEnabled;
            _interacter.InteractingUpdated += Interacter_InteractingUpdated;
            _interacter.InteractingFinished += Interacter_InteractingFinished;

            _crafter = _player.Crafter;
            _crafter.StartedPlacing += Crafter_StartedPlacing;

            _gameActionProviders.Add(_player.Holder);
            _gameActionProviders.Add(_interacter);
            // The storage menu presenter is looked up under the player's UI canvas.
            _gameActionProviders.Add(_player.PlayerUI.Canvas.GetComponentInChildren<StorageMenuPresenter>());
        }

        private void OnDestroy()
        {
            if (!BravaNia.IsNullOrDestroyed(_player) && _player.Movement != null)
                _player.Movement.ClimbChanged -= PlayerMovement_ClimbChanged;

            if (_interacter != null)
            {
                _interacter.InteractingEnabled -= Interacter_InteractingEnabled;
                _interacter.InteractingUpdated -= Interacter_InteractingUpdated;
                _interacter.InteractingFinished -= Interacter_InteractingFinished;
            }

            if (_raycaster != null)
            {
                _raycaster.EnterObject -= Raycaster_EnterObject;
                _raycaster.LeaveObject -= Raycaster_LeaveObject;
            }

            if (_crafter != null)
                _crafter.StartedPlacing -= Crafter_StartedPlacing;

            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
        }

        public void LoadOptions()
        {
            // Prompts appear only when the HUD information setting is item names, and the
            // crosshair only when its option is on.
            _showAction = Options.GeneralSettings.HudInformation == Quality_HUDInformation.ITEM_NAMES;
            _showCursor = Options.GeneralSettings.ShowCrosshair == Quality_OFF_ON.ON;

            Refresh(RefreshUIMode.Refresh);

            Debug.Log(GetType().Name + "::LoadOptions:: Loaded options.");
        }

        private void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
        {
            LoadOptions();
        }

        private ActionHudElementViewAdapterBase PopActionElement()
        {
            ActionHudElementViewAdapterBase ui;
            if (_actionElementStack.Count > 0)
                ui = _actionElementStack.Pop();
            else
            {
                // The pool is empty, so a fresh copy of the prefab is made. From then on it is
                // reused through the pool.
                ui = Instantiate(_view.ActionHudElementPrefab);
            }

            // Passing false keeps the element's local position and scale, so the container decides
            // where it sits.
            ui.transform.SetParent(_view.ActionHudElementsContainer.Transform, false);
            _activeActionElements.Add(ui);

            return ui;
        }

        private void PushActionElement(ActionHudElementViewAdapterBase element)
        {
            element.transform.SetParent(_view.PooledActionHudElementsContainer.Transform, false);
            _actionElementStack.Push(element);
        }

        private void PoolActionElements()
        {
            for (int i = 0; i < _activeActionElements.Count; ++i)
            {
                ActionHudElementViewAdapterBase element = _activeActionElements[i];
                PushActionElement(element);
            }

            _activeActionElements.Clear();
        }

        private void Interacter_InteractingEnabled(bool enabled)
        {
            _view.DefaultCursor.Color = Color.white;
            // The default cursor stays visible during an interaction even when the crosshair
            // option is off.
            _view.DefaultCursor.Enabled = enabled || _showCursor;
            _view.InteractingCursor.Color = Color.white;
            _view.InteractingCursor.Enabled = enabled;
        }

        private void Interacter_InteractingUpdated(float time)
        {
            // Scale rises linearly with time and is capped. Time 0 gives 0.3, time 0.1 gives 0.54,
            // and from time 0.25 on it stays at 0.9.
            float pingPongValue = Mathf.Clamp(DEFAULT_CROSSHAIR_SCALE + 0.6f * (4f * time), 0f, 0.9f);
            _view.DefaultCursor.transform.localScale = Vector3.one * pingPongValue;
        }

        private void Interacter_InteractingFinished()
        {
            _view.DefaultCursor.transform.localScale = Vector3.one * DEFAULT_CROSSHAIR_SCALE;
            Refresh(RefreshUIMode.Refresh);
        }

        private void Raycaster_EnterObject(IBase obj)
        {
            Select(obj);
            // The climb prompt shows only when climbing is available and the target is the active
            // ladder's parent object.
            _view.ClimbUI.gameObject.SetActive(_player.Movement.ClimbAvailable && CurrentObjectIsActiveLadder());
        }

        private void Raycaster_LeaveObject(IBase obj)
        {
            FadeOutAndReset();
        }

        private void Crafter_StartedPlacing()
        {
            FadeOutAndReset();
        }

        private void Select(IBase obj)
        {
            if (_suspended)
                return;

            ISelectable o = obj as ISelectable;
            if (BravaNia.IsNullOrDestroyed(o))
            {
                FadeOutAndReset();
                return;
            }

            // Stops any pending fade so that its completion Reset cannot wipe the newly shown name
            // and prompts.
            LeanTween.cancel(gameObject);
            _view.DefaultCursor.Enabled = _showCursor;
            _view.ItemNameLabel.Text = obj.DisplayName;
            _view.ItemActionGroup.Alpha = 1f;
            _view.ItemActionGroup.transform.gameObject.SetActive(_showAction);

            // All previous prompts go back to the pool before the list is rebuilt for this target.
            PoolActionElements();
            for (int j = 0; j < _gameActionProviders.Count; ++j)
            {
                var actions = _gameActionProviders[j].GetGameActions();
                if (actions == null)
                    continue;

                IPickupable p = o as IPickupable;
                bool holding = false;
                if (!BravaNia.IsNullOrDestroyed(p))
                    holding = p.CanPickUp && !_player.Holder.CanPickup(p, false);

                foreach (IGameAction action in actions)
                {
                    // Only actions whose input element is enabled for this player get a prompt. If
                    // there is no Input, id 0 is used.
                    if (RewiredUtilities.IsActionEnabled(_player.Input?.id ?? 0, action.ElementRequiredId))
                    {
                        if (holding && action.ElementRequiredId == 9)
                            continue;

                        ActionHudElementViewAdapterBase element = PopActionElement();
                        FormatActionElement(element, action.PlayerActionRequiredDescription, action.ElementRequiredId, action.ResultingActionDescription);
                    }
                }
            }

            // The container is hidden when no prompt was added.
            _view.ActionHudElementsContainer.Transform.gameObject.SetActive(_activeActionElements.Count > 0);
        }

        private void FormatActionElement(ActionHudElementViewAdapterBase element, string playerActionTerm, int elementRequired, string resultActionTerm)
        {
            // The sentence template is localized with three arguments: the player action term, the
            // preposition key and the result term.
            string sentence = Localization.GetLanguageHandler().Localize("PLAYER_ACTION_SENTENCE",
                playerActionTerm, "PLAYER_ACTION_PREPOSITION", resultActionTerm);

            // Controller glyphs for the given element id are substituted for this player. Only
            // PressLabel receives the text.
            sentence = PlatformLocalization.GetHandler().SubstituteControllerGlyphs(sentence, _player.Id, elementRequired);
            element.PressLabel.Text = sentence;
        }

        private void FadeOutAndReset()
        {
            if (_view.ItemActionGroup.Alpha == 0f)
            {
                Reset();
                return;
            }

            // Fades from 1 to 0 over 0.2 seconds. Reset then hides the group and sets its alpha
            // back to 1 for the next show.
            LeanTween.value(gameObject, FadeCallback, 1f, 0f, 0.2f).setOnComplete(Reset);
        }

        private void Reset()
        {
            LeanTween.cancel(gameObject);

            Color col = Color.white;
            col.a = 0.5f;
            _view.DefaultCursor.Color = col;
            _view.DefaultCursor.Enabled = _showCursor;
            _view.InteractingCursor.Enabled = false;
            _view.ItemNameLabel.Text = "";
            _view.ItemActionGroup.Alpha = 1f;

            _view.ItemActionGroup.transform.gameObject.SetActive(false);
        }

        public void Suspend(bool suspend)
        {
            _suspended = suspend;
            // Suspending clears the HUD, and resuming re-selects whatever the raycaster currently
            // points at.
            Refresh(_suspended ? RefreshUIMode.Destroy : RefreshUIMode.Refresh);
        }

        public void Refresh(RefreshUIMode mode)
        {
            switch (mode)
            {
                case RefreshUIMode.Destroy:
                    Reset();
                    break;
                case RefreshUIMode.Refresh:
                    // Re-running Select rebuilds the name and prompts for the current target, or
                    // fades them out if the target is not selectable.
                    Select(_raycaster.CurrentObject);
                    break;
            }
        }

        private void PlayerMovement_ClimbChanged(bool value)
        {

            // The climb state is shown only while the target is the active ladder, and it is
            // hidden whenever there is no active ladder.
            if (CurrentObjectIsActiveLadder())
            {
                _view.ClimbUI.gameObject.SetActive(value);
            }
            if (BravaNia.IsNullOrDestroyed(_player.Movement.activeLadder))
            {
                _view.ClimbUI.gameObject.SetActive(false);
            }

            if (_view.ClimbUI.gameObject.activeSelf)
            {
                // The climb prompt is built through the same sentence path as the action prompts,
                // using the hold and climb terms and element id 4.
                FormatActionElement(_view.ClimbUI, "PLAYER_ACTION_HOLD", 4, "PLAYER_ACTION_CLIMB");
            }
        }

        private void FadeCallback(float value)
        {
            _view.ItemActionGroup.Alpha = value;
            Color col = Color.white;
            col.a = value;
            _view.InteractingCursor.Color = col;
            // The group and the interacting cursor follow the fade value fully, but the default
            // cursor never drops below half opacity: a value of 0.2 gives it alpha 0.5.
            col.a = Mathf.Clamp(col.a, 0.5f, 1f);
            _view.DefaultCursor.Color = col;
        }

        private bool CurrentObjectIsActiveLadder()
        {
            if (BravaNia.IsNullOrDestroyed(_player.Movement.activeLadder))
                return false;

            if (BravaNia.IsNullOrDestroyed(_raycaster.CurrentObject))
                return false;

            // Instance ids are compared, so the raycast target must be the ladder's parent object
            // itself and not some other object.
            return _player.Movement.activeLadder.transform.parent.gameObject.GetInstanceID() == _raycaster.CurrentObject.gameObject.GetInstanceID();
        }
    }
}
