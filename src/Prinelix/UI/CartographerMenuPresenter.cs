/*
 * Runs the cartographer menu, where the player arranges island maps into the world's slot layout
 * and then saves it. Show subscribes to user content and then, after a short delay, Load. Load
 * checks the saves, loads default, local and remote maps, and either loads the saved world or asks
 * for a seed to create one. ResetWorldView then builds the slot grid and the local map list.
 * Dropping a list element on a slot leads to a replace, update or insert; each marks the presenter
 * dirty, which enables Apply. Apply saves and raises WorldApplied, and the cancel, create and edit
 * paths ask before discarding unsaved changes.
 */
using Prinelix.AccountServices;
using Prinelix.Intro;
using Prinelix.Language;
using Prinelix.Terrain;
using Prinelix.UI.MapEditor;
using Prinelix.Utilities;
using Prinelix.Utilities.Reflection;
using Newtonsoft.Json.Linq;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Prinelix.Terrain.World;

namespace Prinelix.UI
{
    using Player = global::Rewired.Player;
    /// <summary>
    /// Lives only while the main menu scene is loaded, because SceneManager_SceneLoaded destroys it
    /// on any other scene. All map edits go through World and the shared Map objects, so the slot
    /// visuals and World stay in step only through the helpers below.
    /// </summary>
    public class CartographerMenuPresenter : MonoBehaviour
    {
        [SerializeField] private MainMenuPresenter _mainMenuPresenter;
        [SerializeField] private CartographerWorldMapTooltipPresenter _tooltipPresenter;
        [SerializeField] private CartographerMenuViewAdapterBase _view;
        /// <summary>
        /// Set by Initialize and may stay null; its HideView closes this menu too.
        /// </summary>
        private IViewAdapter _parent;

        /// <summary>
        /// True when the World, Survival or Race save file validates. LoadPlayerMaps reads it to
        /// decide whether to reserve zones, and DeleteSave clears it.
        /// </summary>
        private bool _validSave;
        /// <summary>
        /// Set by every accepted map change and cleared only after a successful save.
        /// ApplyButton.Enabled mirrors it, and the discard-changes prompts read it.
        /// </summary>
        private bool _dirty;

        /// <summary>
        /// Set once a fade to the map editor starts, so Update stops handling input. Nothing here
        /// clears it; the object is destroyed when the editor scene loads.
        /// </summary>
        private bool _suspend;

        /// <summary>
        /// The list element under drag, or null. WorldMapSlot_Drop reads it to know which map was
        /// dropped.
        /// </summary>
        private IMapListElement _currentDraggingMapListElement;
        /// <summary>
        /// The last clicked or updated slot, which the Delete key acts on. It is nulled when the
        /// slots are rebuilt because the old slot objects are destroyed.
        /// </summary>
        private IWorldMapSlot _currentMapSlot;
        /// <summary>
        /// Counts UpdateWorldMapSlot calls since the last successful save, removals included. It is
        /// reported in WorldApplied and reset by Show and SaveWorld.
        /// </summary>
        private int _mapsInserted;

        /// <summary>
        /// Deferred LINQ query, so the directories are listed only when it is enumerated, not when
        /// it is assigned.
        /// </summary>
        private IEnumerable<string> _remoteMapPaths;

        /// <summary>
        /// Set the first time user content arrives; later deliveries are ignored.
        /// </summary>
        private bool _retrievedUGC;
        /// <summary>
        /// Becomes true once remote maps have loaded, so LoadRemoteMaps runs the load again only
        /// until then.
        /// </summary>
        private bool _loadedUGC;
        /// <summary>
        /// Kept so ShowRemoteMaps can report a partial remote load failure after the fact.
        /// </summary>
        private LoadingResult _loadingUGCResult;

        /// <summary>
        /// Elements of whichever map list is currently built; the search filter and delete handling
        /// work on this list.
        /// </summary>
        private List<IMapListElement> _currentMapElements = new List<IMapListElement>();
        /// <summary>
        /// Zone ids occupied by players in existing saves. CreateWorldMapSlots locks these slots.
        /// </summary>
        private List<string> _reservedZoneIds = new List<string>();

        private Player GetPlayerInput()
        {
            // Rewired player 0 drives every dialogue and button read in this menu.
            return ReInput.players.GetPlayer(0);
        }

        public event Action<CartographerMenuPresenter, CartographerEventArgs> WorldApplied;

        protected virtual void OnWorldApplied()
        {
            // Built when raised, so it carries the count as it was before SaveWorld resets it.
            var args = new CartographerEventArgs { MapsInserted = _mapsInserted };
            WorldApplied?.Invoke(this, args);
        }

        public event EmptyEventHandler ShowView;

        private void View_ShowView()
        {
            ShowView?.Invoke();
        }

        public event EmptyEventHandler HideView;

        private void View_HideView()
        {
            HideView?.Invoke();
        }

        public event EmptyEventHandler CreatedNewWorld;

        protected virtual void OnCreatedNewWorld()
        {
            CreatedNewWorld?.Invoke();
        }

        /// <summary>
        /// Subscribes the view and tab events once per instance; OnDestroy removes exactly these
        /// subscriptions.
        /// </summary>
        private void Awake()
        {
            SceneManager.sceneLoaded += SceneManager_SceneLoaded;

            _view.ShowView += View_ShowView;
            _view.HideView += View_HideView;

            _view.LocalMapsButton.Click += LocalMapsButton_Click;
            _view.RemoteMapsButton.Click += RemoteMapsButton_Click;

            SetControlEvents();
        }

        public void Initialize(IViewAdapter parent)
        {
            _parent = parent;
            // IsNullOrDestroyed also catches a Unity object that was destroyed but is still
            // referenced.
            if (!_parent.IsNullOrDestroyed())
            {
                _parent.HideView += Hide;
            }
        }

        /// <summary>
        /// Mirrors Awake and Initialize, and also drops outside subscribers to ShowView, HideView
        /// and WorldApplied.
        /// </summary>
        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneManager_SceneLoaded;

            if (!_parent.IsNullOrDestroyed())
            {
                _parent.HideView -= Hide;
            }

            _view.ShowView -= View_ShowView;
            _view.HideView -= View_HideView;

            _view.LocalMapsButton.Click -= LocalMapsButton_Click;
            _view.RemoteMapsButton.Click -= RemoteMapsButton_Click;

            ShowView = null;
            HideView = null;

            WorldApplied = null;

            ClearControlEvents();
        }

        private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Any scene other than the main menu, including the map editor reached through
            // CreateIsland, destroys this presenter.
            if (scene.buildIndex != (int)SceneIndex.MainMenu)
            {
                PrinelixTeam.Destroy(gameObject);
            }
        }

        public void Show()
        {
            // Steps run in this order: focus is taken, user content is requested, the view and
            // per-session state are reset, and then Load runs behind a blocking dialogue.
            ControllerFocus.Instance?.Subscribe(_view);

            // Subscribing before the request means a reply raised during RequestUserContent is
            // still received.
            GUserContentProvider.Get().LoadedUserContent += UserContentProvider_LoadedUserContent;
            GUserContentProvider.Get().RequestUserContent();

            _view.Show();
            _view.ApplyButton.Enabled = false;
            _mapsInserted = 0;

            _currentMapSlot = null;
            _currentDraggingMapListElement = null;

            var dialogue = DialogueBox.Show
            (
                GetPlayerInput(),
                "CARTOGRAPHER_MENU_DB_LOADING_TITLE",
                "CARTOGRAPHER_MENU_DB_LOADING_WORLD_DESC",
                DialogueButton.None);

            // The delayed call runs at least one frame after the dialogue is shown, so the
            // dialogue can be drawn before the loading work starts; the dialogue is destroyed only
            // once Load reports completion.
            InvokeDelayed(0.3f, () =>
            {
                Load(() => { dialogue.Destroy(); });
            });
        }

        /// <summary>
        /// Leaves _dirty and the slot state as they are; only focus, the content subscription, the
        /// tooltip and the view are released.
        /// </summary>
        public void Hide()
        {
            ControllerFocus.Instance?.Unsubscribe(_view);

            GUserContentProvider.Get().LoadedUserContent -= UserContentProvider_LoadedUserContent;

            _tooltipPresenter.Hide();
            _view.Hide();
        }

        private void SetControlEvents()
        {
            _view.SearchInputField.ValueChanged += SearchInputField_ValueChanged;
            _view.RandomizeButton.Click += RandomizeButton_Click;
            _view.ApplyButton.Click += ApplyButton_Click;
            _view.CreateIslandButton.Click += CreateIslandButton_Click;
            _view.CancelButton.Click += CancelButton_Click;
        }

        private void ClearControlEvents()
        {
            _view.SearchInputField.ValueChanged -= SearchInputField_ValueChanged;
            _view.RandomizeButton.Click -= RandomizeButton_Click;
            _view.ApplyButton.Click -= ApplyButton_Click;
            _view.CreateIslandButton.Click -= CreateIslandButton_Click;
            _view.CancelButton.Click -= CancelButton_Click;
        }

        private void SearchInputField_ValueChanged(string input)
        {
            // Search text is kept upper case; the filter below compares ignoring case, so this
            // affects display only.
            string normalizedInput = _view.SearchInputField.Text.ToUpper();

            if(_view.SearchInputField.Text != normalizedInput)
            {
                _view.SearchInputField.Text = normalizedInput;
            }

            // With nothing listed there is nothing to filter.
            if (_currentMapElements?.Count == 0)
            {
                return;
            }

            // Invariant-culture prefix match that ignores case. For example, typing "IS" keeps
            // "Isle" and "Island B" and hides "My Island". An empty input matches every element,
            // so clearing the search shows the whole list again.
            var results = _currentMapElements.Where(element => element.NameLabel.Text.StartsWith(input, true, System.Globalization.CultureInfo.InvariantCulture)).OrderBy(element => element.NameLabel.Text.Length).ToList();

            // Non-matching elements are deactivated rather than destroyed, so a later search can
            // show them again.
            foreach(var element in _currentMapElements)
            {
                bool valid = results.Contains(element);
                element.gameObject.SetActive(valid);
            }
        }

        private void RandomizeButton_Click(object sender)
        {
            ShowRandomizeWorldDialogue();
        }

        private void CreateIslandButton_Click(object sender)
        {
            // Unsaved slot changes require a Yes before leaving for the editor.
            if (_dirty)
            {
                DialogueBox.Show(
                GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_WARNING_TITLE",
                    "CARTOGRAPHER_MENU_DB_WARNING_DISCARD_CHANGES_DESC",
                    DialogueButton.YesNo,
                    DialogueIcon.Warning).Accept += CreateIsland;
                return;
            }

            CreateIsland();
        }

        private void ApplyButton_Click(object sender)
        {
            // The world is saved behind a dialogue that has no buttons. WorldApplied fires only
            // through SaveWorld's success callback, so a failed save raises nothing.
            var dialogue = DialogueBox.Show(
                GetPlayerInput(),
                "CARTOGRAPHER_MENU_DB_SAVING_TITLE",
                "CARTOGRAPHER_MENU_DB_SAVING_WORLD_DESC",
                DialogueButton.None);

            InvokeDelayed(0.3f, () =>
            {
                SaveWorld(() => { OnWorldApplied(); });
                dialogue.Destroy();
            });
        }

        private void CancelButton_Click(object sender)
        {
            // When there are unsaved changes, the menu hides only if the player accepts the
            // dialogue.
            if (_dirty)
            {
                DialogueBox.Show(
                GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_WARNING_TITLE",
                    "CARTOGRAPHER_MENU_DB_WARNING_DISCARD_CHANGES_DESC",
                    DialogueButton.YesNo,
                    DialogueIcon.Warning).Accept += Hide;
            }
            else
            {
                Hide();
            }

            // Runs in both branches, including while the discard dialogue is still open or after
            // it is declined.
            Game.State = GameState.Registering;
        }

        private void Update()
        {
            // Input is ignored during a scene transition and while a dialogue is notifying, so
            // keys do not reach the menu behind a dialogue.
            if (_suspend || DialogueBox.Notifying)
            {
                return;
            }

            var player = GetPlayerInput();

            // Cancel is handled only while the view is visible, so the key does nothing once the
            // menu is hidden.
            if (player.GetButtonDown(RewiredAction.UI_Cancel) && _view.Visible)
            {
                CancelButton_Click(null);
            }

            if (_currentMapSlot == null)
            {
                return;
            }

            // Delete acts only on a selected slot; RemoveWorldMap decides whether that slot can be
            // removed.
            if (player.GetButtonDown(RewiredAction.UI_Delete))
            {
                RemoveWorldMap(_currentMapSlot);
            }
        }

        private void UpdateWorldMap(IWorldMapSlot slot)
        {
            // The template is the map in Maps.AllMapList with the same Id and Source. If none
            // exists, nothing happens and no dialogue is shown.
            var editorMap = Maps.AllMapList.FirstOrDefault(map => map.EditorData.Id == slot.Map.EditorData.Id && map.EditorData.Source == slot.Map.EditorData.Source);
            if (editorMap != null)
            {
                // The message shows the slot's version and then the template's, each to one
                // decimal, for example "1.0" and "1.2".
                string message = Localization.GetLanguageHandler().Localize(
                    "CARTOGRAPHER_MENU_DB_UPDATE_ZONE_DESC", new[]
                    {
                        slot.Map.EditorData.VersionNumber.ToString("F1"),
                        editorMap.EditorData.VersionNumber.ToString("F1")
                    });

                DialogueBox.Show(
                    GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_UPDATE_TITLE",
                    message,
                    DialogueButton.YesNo).Accept += () =>
                {
                    // The template from AllMapList replaces the slot's map, not the dragged map,
                    // even though Drop starts this path.
                    World.ReplaceMap(slot.Map, editorMap);

                    UpdateWorldMapSlot(slot, editorMap);

                    SetDirty();
                };
            }
        }

        private void ReplaceWorldMap(IWorldMapSlot slot, Map map)
        {
            // Source names come from the DescriptionAttribute on each map's Source value.
            string sourceToName = slot.Map.EditorData.Source.GetAttribute<DescriptionAttribute>().Text;
            string sourceFromName = map.EditorData.Source.GetAttribute<DescriptionAttribute>().Text;

            // Message arguments run in this order: current name, current source, incoming name,
            // incoming source.
            string message = Localization.GetLanguageHandler().Localize("CARTOGRAPHER_MENU_DB_REPLACE_MAP_DESC",
                new[] { slot.Map.EditorData.Name, sourceToName, map.EditorData.Name, sourceFromName });

            DialogueBox.Show(
                GetPlayerInput(),
                "CARTOGRAPHER_MENU_DB_REPLACE_TITLE",
                message,
                DialogueButton.YesNo).Accept += () =>
                {
                    // World, the slot and the dirty flag change only after Yes.
                    World.ReplaceMap(slot.Map, map);

                    UpdateWorldMapSlot(slot, map);

                    SetDirty();
                };
        }

        private void RemoveWorldMap(IWorldMapSlot slot)
        {
            // Procedural placeholders and locked slots, which CreateWorldMapSlots marks Valid
            // false, cannot be removed.
            if (slot.Map.EditorData.Id.Contains("INTERNAL_PROCEDURAL") || !slot.Map.EditorData.Valid)
            {
                return;
            }

            string message = Localization.GetLanguageHandler().Localize("CARTOGRAPHER_MENU_DB_REMOVE_DESC",
                new[] { slot.Map.EditorData.Name });

            DialogueBox.Show(
                    GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_REMOVE_TITLE",
                    message,
                    DialogueButton.YesNo,
                    DialogueIcon.Warning).Accept += () =>
                    {
                        var dialogue = DialogueBox.Show(
                                    GetPlayerInput(),
                                    "CARTOGRAPHER_MENU_DB_REMOVING_TITLE",
                                    "CARTOGRAPHER_MENU_DB_REMOVING_DESC",
                                    DialogueButton.None);

                        InvokeDelayed(0.3f, () =>
                        {
                            // Removal swaps in a procedural map generated by World. The slot is
                            // updated only if that succeeds, but the waiting dialogue closes
                            // either way.
                            if (World.ReplaceMapWithProceduralMap(slot.Map, out var map))
                            {
                                UpdateWorldMapSlot(slot, map);

                                SetDirty();
                            }

                            dialogue.Destroy();
                        });
                    };
        }

        private void CreateWorldMapSlots()
        {
            // Existing slots are destroyed and rebuilt from scratch, so any earlier slot
            // references go stale.
            _view.MapSlotsContainer.transform.DestroyAllChildren();

            var zoomComponent = _view.MapSlotsContainer.GetComponentInParent<ZoomComponent>();
            zoomComponent.Reset();

            // Builds one slot per index 0 to 48 of MapList, each placed at the matching index of
            // GenerationZonePositons.
            for (int i = 0; i < 49; i++)
            {
                var map = MapList[i];

                var slot = Instantiate(_view.MapSlotPrefab);
                slot.transform.SetParent(_view.MapSlotsContainer.transform, false);
                slot.SetMap(map);

                slot.Click += WorldMapSlot_Click;
                slot.Enter += WorldMapSlot_Enter;
                slot.Leave += WorldMapSlot_Leave;
                slot.Drop += WorldMapSlot_Drop;

                // A slot is locked when its map id is reserved by a saved player or contains
                // INTERNAL_MISSION. Index 0 is also locked when no ids are reserved. For example,
                // with no reserved ids only slot 0 and mission slots lock; with ids reserved, slot
                // 0 locks only if its own id is among them.
                if ((_reservedZoneIds.Count == 0 && i == 0) ||
                    _reservedZoneIds.Contains(map.EditorData.Id) ||
                    map.EditorData.Id.Contains("INTERNAL_MISSION"))
                {
                    // Valid is written onto the shared map data, so Drop and RemoveWorldMap read
                    // the lock from the map rather than the slot.
                    slot.Map.EditorData.Valid = false;
                    slot.Button.Enabled = false;
                }
                else
                {
                    slot.Map.EditorData.Valid = true;
                    slot.Button.Enabled = true;
                }

                var position = GenerationZonePositons[i];

                var rectTransform = (RectTransform)slot.transform;
                rectTransform.localPosition = new Vector3(position.x, position.y, 0.0f);
                // 257 matches the drag handle size set in MapListElement_BeginDrag, so a dragged
                // preview lines up with a slot.
                rectTransform.sizeDelta = new Vector2(257f, 257f);
            }

            // Fits the whole grid first and then fixes the scale at 0.5.
            zoomComponent.ScaleToFitContent();
            zoomComponent.SetScale(0.5f);

            _currentMapSlot = null;
        }

        private void RefreshWorldMapSlots()
        {
            // Copies each map's stored State onto its slot visuals; UpdateMapsStatus must run
            // first for the states to be current.
            var mapSlots = _view.MapSlotsContainer.GetComponentsInChildren<UWorldMapSlot>();
            foreach (var mapSlot in mapSlots)
            {
                mapSlot.SetState(mapSlot.Map.EditorData.State);
            }
        }

        public void UpdateWorldMapSlot(IWorldMapSlot slot, Map map)
        {
            slot.SetMap(map);

            // Selecting the slot as if it were clicked makes the Delete key target the map just
            // placed.
            WorldMapSlot_Click(slot, null);

            slot.Button.Select();

            // Removals also pass through here, so the count covers every slot change, not only
            // insertions.
            _mapsInserted++;
        }

        private void CreateMapListElements(IEnumerable<Map> maps, Transform container)
        {
            // Only the list being built is tracked, so search and delete apply to the visible tab.
            _currentMapElements.Clear();

            container.DestroyAllChildren();

            foreach (var map in maps)
            {
                var element = _view.CreateMapListElement(container);
                element.BeginDrag += MapListElement_BeginDrag;
                element.Drag += MapListElement_Drag;
                element.EndDrag += MapListElement_EndDrag;
                element.EditClick += MapListElement_EditClick;
                element.DeleteClick += MapListElement_DeleteClick;

                // Edit and Delete show only while the local container is active.
                // LocalMapsButton_Click activates the container before calling this, and the
                // remote tab deactivates it, which hides the buttons for remote maps.
                element.EditButton.transform.gameObject.SetActive(_view.LocalMapListContainer.activeSelf);
                element.DeleteButton.transform.gameObject.SetActive(_view.LocalMapListContainer.activeSelf);

                PopulateMapListElement(element, map);

                _currentMapElements.Add(element);
            }
        }

        private void PopulateMapListElement(IMapListElement element, Map map)
        {
            element.Map = map;
            element.NameLabel.Text = element.Map.EditorData.Name;
            element.AuthorLabel.Text = element.Map.EditorData.Author;
            element.VersionLabel.Text = element.Map.EditorData.VersionNumber.ToString("F1");
            element.DescriptionLabel.Text = element.Map.EditorData.Description;
            element.PreviewImage.Texture = element.Map.EditorData.SmallPreviewImage;
        }

        private void MapListElement_EditClick(IMapListElement sender, PointerEventData eventData)
        {
            // The map is captured before the dialogue so the deferred lambda edits this element's
            // map.
            var map = sender.Map;
            if (_dirty)
            {
                DialogueBox.Show(
                GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_WARNING_TITLE",
                    "CARTOGRAPHER_MENU_DB_WARNING_DISCARD_CHANGES_DESC",
                    DialogueButton.YesNo,
                    DialogueIcon.Warning).Accept += () => { EditIsland(map); };
                return;
            }
            EditIsland(map);
        }

        private void MapListElement_DeleteClick(IMapListElement sender, PointerEventData eventData)
        {
            Map map = sender.Map;
            string message = Localization.GetLanguageHandler().Localize(
                "CARTOGRAPHER_MENU_DB_WARNING_DELETE_MAP_DESC", new[]{ map.EditorData.Name });

            DialogueBox.Show(
                GetPlayerInput(),
                "CARTOGRAPHER_MENU_DB_WARNING_TITLE",
                message,
                DialogueButton.YesNo,
                DialogueIcon.Warning).Accept += () => { MapListElement_OnDelete(sender); };
        }

        private void MapListElement_OnDelete(IMapListElement mapListElement)
        {
            // The map is deleted from storage, then statuses are recomputed and the slots
            // repainted, so slots still holding this map show whatever state the remaining
            // templates give them.
            Maps.DeleteUserMap(mapListElement.Map);
            _currentMapElements.Remove(mapListElement);
            PrinelixTeam.Destroy(mapListElement.gameObject);
            UpdateMapsStatus();
            RefreshWorldMapSlots();
        }

        private void MapListElement_BeginDrag(IMapListElement sender, PointerEventData eventData)
        {
            _currentDraggingMapListElement = sender;

            // The handle shows the element's preview at slot size, scaled like the slot container,
            // so it matches what a slot will look like.
            _view.MapHandle.HandleSprite.Texture = _currentDraggingMapListElement.PreviewImage.Texture;
            _view.MapHandle.SetSize(Vector2.one * 257f);
            _view.MapHandle.SetScale(_view.MapSlotsContainer.transform.localScale);

            _view.MapHandle.Show();
        }

        private void MapListElement_Drag(IMapListElement sender, PointerEventData eventData)
        {
            _view.MapHandle.SetPosition(eventData.pointerCurrentRaycast.screenPosition);
        }

        private void MapListElement_EndDrag(IMapListElement sender, PointerEventData eventData)
        {
            // Clearing here means a drop that arrives without an active drag is ignored by the
            // check in WorldMapSlot_Drop.
            _currentDraggingMapListElement = null;

            _view.MapHandle.Hide();
        }

        private void WorldMapSlot_Click(IWorldMapSlot sender, PointerEventData eventData)
        {
            // A click only records the selection; every change goes through drag and drop or the
            // Delete key.
            _currentMapSlot = sender;
        }

        private void WorldMapSlot_Enter(IWorldMapSlot sender, PointerEventData eventData)
        {
            _view.InfoLabel.Text = "CARTOGRAPHER_MENU_LABEL_SELECT_AND_PRESS_TO_REMOVE_DESC";

            // The label switches to the remove hint while the pointer is over a slot; Leave
            // restores the drag-and-drop hint.
            _tooltipPresenter.Show(sender, eventData);
        }

        private void WorldMapSlot_Leave(IWorldMapSlot sender, PointerEventData eventData)
        {
            _view.InfoLabel.Text = "CARTOGRAPHER_MENU_LABEL_DRAG_AND_DROP_DESC";

            _tooltipPresenter.Hide();
        }

        private void WorldMapSlot_Drop(IWorldMapSlot sender, PointerEventData eventData)
        {
            var worldMapSlot = sender;

            // Locked slots reject drops.
            if (!worldMapSlot.Map.EditorData.Valid)
            {
                return;
            }

            if (_currentDraggingMapListElement.IsNullOrDestroyed())
            {
                return;
            }

            var map = _currentDraggingMapListElement.Map;

            // Replace if ids don't match and not procedural map
            if (worldMapSlot.Map.EditorData.Id != map.EditorData.Id && !worldMapSlot.Map.EditorData.Id.Contains("INTERNAL_PROCEDURAL"))
            {
                // A different map is going onto a non-procedural slot. The duplicate check stops
                // the same Id and Source from occupying two slots, and then the player confirms
                // the replacement.
                if (!ValidateDuplicateMap(map))
                {
                    string message = Localization.GetLanguageHandler().Localize(
                        "CARTOGRAPHER_MENU_DB_SORRY_MAP_EXISTS_DESC", new []{map.EditorData.Name});

                    DialogueBox.Show(
                        GetPlayerInput(),
                        "CARTOGRAPHER_MENU_DB_SORRY_TITLE",
                        message,
                        DialogueButton.Ok);
                }
                else
                {
                    ReplaceWorldMap(worldMapSlot, map);
                }
            }
            // Update if version is different
            else if (worldMapSlot.Map.EditorData.VersionNumber != map.EditorData.VersionNumber && !worldMapSlot.Map.EditorData.Id.Contains("INTERNAL_PROCEDURAL"))
            {
                if(worldMapSlot.Map.EditorData.Source == map.EditorData.Source)
                {
                    _currentMapSlot = worldMapSlot;
                    UpdateWorldMap(_currentMapSlot);
                }
                else
                {
                    ReplaceWorldMap(worldMapSlot, map);
                }
            }
            else
            {
                // Reached for procedural slots and for the same Id with the same version. In these
                // cases the map is placed with no confirmation, and dropping a map back onto its
                // own slot is refused as a duplicate.
                if (!ValidateDuplicateMap(map))
                {
                    string message = Localization.GetLanguageHandler().Localize(
                        "CARTOGRAPHER_MENU_DB_SORRY_MAP_EXISTS_DESC", new []{map.EditorData.Name});

                    DialogueBox.Show(
                        GetPlayerInput(),
                        "CARTOGRAPHER_MENU_DB_SORRY_TITLE",
                        message,
                        DialogueButton.Ok);
                }
                else
                {
                    World.ReplaceMap(worldMapSlot.Map, map);

                    UpdateWorldMapSlot(worldMapSlot, map);

                    SetDirty();
                }
            }

            // Reached by every path that passes the two early returns.
            _tooltipPresenter.Hide();
        }

        private void Load(Action onComplete)
        {
            // Computed before LoadWorld so that LoadPlayerMaps, reached through ResetWorldView,
            // knows whether to read the saves.
            _validSave = SaveManager.ValidateSaveFile(GameMode.World) ||
                            SaveManager.ValidateSaveFile(GameMode.Survival) ||
                            SaveManager.ValidateSaveFile(GameMode.Race);

            var result = LoadMaps();
            // A map load failure still loads the world, but only after the error is accepted.
            // onComplete, which closes the loading dialogue, waits until then.
            if (!result.Succeeded)
            {
                string message = Localization.GetLanguageHandler().Localize(
                    "CARTOGRAPHER_MENU_DB_ERROR_LOADING_MAPS_DESC", new []{result.Message.Truncate()});

                DialogueBox.Show(
                    GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_ERROR_TITLE",
                    message,
                    DialogueButton.Ok,
                    DialogueIcon.Warning).Accept += () =>
                    {
                        InvokeDelayed(0.3f, () =>
                        {
                            LoadWorld();
                            onComplete?.Invoke();
                        });
                    };
                return;
            }

            LoadWorld();
            onComplete?.Invoke();
        }

        private LoadingResult LoadMaps()
        {
            // Starts as success. The default and local failures clear it and append their
            // messages, so two failures give both messages joined together.
            var result = new LoadingResult { Succeeded = true };

            Maps.LoadDefaultMaps(out LoadingResult ignoreResult);
            if (!ignoreResult.Succeeded)
            {
                result.Succeeded = false;
                result.Message = ignoreResult.Message;
            }

            Maps.LoadLocalMaps(out LoadingResult localMapsResult);
            if (!localMapsResult.Succeeded)
            {
                result.Succeeded = false;
                result.Message += localMapsResult.Message;
            }

            // Remote maps load here only if user content has already arrived; their result is kept
            // in _loadingUGCResult and not merged into this one.
            LoadRemoteMaps();

            return result;
        }

        private void LoadWorld()
        {
            // With no seed file the player is asked for a seed; a failed load shows the error
            // first and then offers to create a new world.
            if (!World.CheckWorldSeedFileExists())
            {
                ShowCreateNewWorldDialogue();

                return;
            }

            var result = World.LoadWorld();
            if (!result.Succeeded)
            {
                string message = Localization.GetLanguageHandler().Localize(
                    "CARTOGRAPHER_MENU_DB_ERROR_LOADING_WORLD_DESC", new []{result.Message.Truncate()});

                DialogueBox.Show(
                    GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_ERROR_TITLE",
                    message,
                    DialogueButton.Ok,
                    DialogueIcon.Warning).Accept += ShowCreateNewWorldDialogue;
                return;
            }

            ResetWorldView();
        }

        private void CreateWorld(string seedValue)
        {
            // A new world is saved at once, with no success callback, and then CreatedNewWorld is
            // raised whether or not the save succeeded.
            StrandedWorld.SetWorldSeed(seedValue);
            World.CreateWorld(false);
            SaveWorld(null);

            OnCreatedNewWorld();
        }

        public void CreateRandomWorld()
        {
            // The seed meaning of string.Empty is decided by StrandedWorld.SetWorldSeed.
            CreateWorld(string.Empty);
        }

        private void SaveWorld(Action onSuccess = null)
        {
            // Asynchronous: the result arrives through the callback. On success, onSuccess runs
            // before _mapsInserted is reset, so WorldApplied reports the count for this save.
            World.SaveWorld(result =>
            {
                if (result.Succeeded)
                {
                    UpdateMapsStatus();
                    onSuccess?.Invoke();
                    _mapsInserted = 0;
                    ResetDirty();
                }
                else
                {
                    string message = Localization.GetLanguageHandler().Localize(
                        "CARTOGRAPHER_MENU_DB_ERROR_SAVING_WORLD_DESC", new []{result.Message.Truncate()});

                    DialogueBox.Show(
                        GetPlayerInput(),
                        "CARTOGRAPHER_MENU_DB_ERROR_TITLE",
                        message,
                        DialogueButton.Ok,
                        DialogueIcon.Warning);
                }
            });
        }

        private void ResetWorldView()
        {
            // Reserved ids must load before CreateWorldMapSlots, because that is where slots are
            // locked.
            _view.InfoLabel.Text = "CARTOGRAPHER_MENU_LABEL_DRAG_AND_DROP_DESC";
            _view.WorldSeedLabel.Text = $"#{StrandedWorld.WORLD_SEED}";

            LoadPlayerMaps();
            UpdateMapsStatus();
            CreateWorldMapSlots();

            // Simulates a click on the local tab so the local map list is built every time the
            // world view resets.
            _view.LocalMapsButton.PerformClick();
            _view.SelectFirstButton();
        }


        private void LocalMapsButton_Click(object sender)
        {
            _view.LocalMapListContainer.gameObject.SetActive(true);
            // The container is activated before CreateMapListElements runs, because that method
            // shows Edit and Delete based on the container being active.
            _view.RemoteMapListContainer.gameObject.SetActive(false);

            _view.RetrievingLabel.transform.gameObject.SetActive(false);
            _view.NoMapsLabel.transform.gameObject.SetActive(false);

            CreateMapListElements(Maps.UserMapList, _view.LocalMapListContainer.transform);
        }

        private void RemoteMapsButton_Click(object sender)
        {
            _view.LocalMapListContainer.gameObject.SetActive(false);
            _view.RemoteMapListContainer.gameObject.SetActive(true);

            // The retrieving label stays visible if remote maps are not loaded yet, because
            // ShowRemoteMaps returns early in that case.
            _view.RetrievingLabel.transform.gameObject.SetActive(true);

            ShowRemoteMaps();
        }

        private void UserContentProvider_LoadedUserContent(LoadedContentArgs args)
        {
            if (_retrievedUGC)
            {
                return;
            }

            // Keeps only content tagged as maps; each subdirectory under such content's path is
            // treated as one candidate map folder.
            _remoteMapPaths = args.LoadedContent
                .Where(c => c.Tags.Any_NonAlloc(tag => tag.Equals(UgcTags.MAPS)))
                .SelectMany(c => Directory.GetDirectories(c.Path));

            _retrievedUGC = true;
        }

        private void LoadRemoteMaps()
        {
            // The load is attempted only after content paths exist, and stops once a load has
            // counted.
            if (!_retrievedUGC || _loadedUGC)
            {
                return;
            }

            Maps.LoadRemoteMaps(_remoteMapPaths, out _loadingUGCResult);
            // Counts as loaded on success or when at least one remote map exists. A partial
            // failure is therefore not retried, while a total failure with no maps is tried again
            // on the next call.
            _loadedUGC = _loadingUGCResult.Succeeded || Maps.RemoteMaps != null && Maps.RemoteMaps.Count() > 0;
        }

        private void ShowRemoteMaps()
        {
            LoadRemoteMaps();

            if (!_loadedUGC)
            {
                return;
            }

            // A partial failure still lists whatever remote maps did load, after the warning is
            // shown.
            if (!_loadingUGCResult.Succeeded)
            {
                string message = Localization.GetLanguageHandler().Localize(
                    "CARTOGRAPHER_MENU_DB_ERROR_LOADING_MAPS_DESC", new []{_loadingUGCResult.Message.Truncate()});

                DialogueBox.Show(
                    GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_ERROR_TITLE",
                    message,
                    DialogueButton.Ok,
                    DialogueIcon.Warning);
            }

            CreateMapListElements(Maps.RemoteMaps, _view.RemoteMapListContainer.transform);
            UpdateMapsStatus();

            _view.RetrievingLabel.transform.gameObject.SetActive(false);
            // The "no maps" label appears only when the remote container has no children.
            _view.NoMapsLabel.transform.gameObject.SetActive(_view.RemoteMapListContainer.transform.childCount == 0);
        }

        private void SetDirty()
        {
            _dirty = true;
            // Apply is usable only while there are unsaved changes.
            _view.ApplyButton.Enabled = true;
        }

        private void ResetDirty()
        {
            _dirty = false;
            _view.ApplyButton.Enabled = false;
        }

        private void ShowCreateNewWorldDialogue()
        {
            var dialogue = DialogueBox.Show(
                GetPlayerInput(),
                "CARTOGRAPHER_MENU_DB_CREATE_NEW_WORLD_TITLE",
                "CARTOGRAPHER_MENU_DB_CREATE_NEW_WORLD_DESC",
                DialogueButton.OkCancel,
                DialogueIcon.Information,
                DialogueType.Input);

            // The seed input is limited to 8 characters and prefilled with a random seed that the
            // player may edit.
            dialogue.InputField.CharacterLimit = 8;
            dialogue.InputField.Text = StrandedWorld.GetRandowWorldSeed().ToString();

            // Declining without a world closes the whole menu.
            dialogue.Decline += Hide;

            dialogue.Accept += () =>
            {
                string seed = dialogue.InputField.Text;

                var waiting = DialogueBox.Show(
                    GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_CREATING_TITLE",
                    "CARTOGRAPHER_MENU_DB_CREATING_DESC",
                    DialogueButton.None);

                InvokeDelayed(0.3f, () =>
                {
                    // The world is created, and therefore saved, before the view is rebuilt, so
                    // the new seed label and slots come from the new world.
                    CreateWorld(seed);
                    ResetWorldView();

                    waiting.Destroy();
                });
            };
        }

        private void ShowRandomizeWorldDialogue()
        {
            var dialogue = DialogueBox.Show(
                GetPlayerInput(),
                "CARTOGRAPHER_MENU_DB_WARNING_TITLE",
                "CARTOGRAPHER_MENU_DB_WARNING_RANDOMIZE_SEED_DESC",
                DialogueButton.OkCancel,
                DialogueIcon.Warning,
                DialogueType.Input);

            dialogue.InputField.CharacterLimit = 8;
            dialogue.InputField.Text = StrandedWorld.GetRandowWorldSeed().ToString();

            dialogue.Accept += () =>
            {
                string seed = dialogue.InputField.Text;

                var waiting = DialogueBox.Show(
                    GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_CREATING_TITLE",
                    "CARTOGRAPHER_MENU_DB_CREATING_DESC",
                    DialogueButton.None);

                InvokeDelayed(0.3f, () =>
                {
                    // Saves are backed up and deleted first, so _validSave is false.
                    // ResetWorldView then reserves no zones, and only slot 0 and mission slots
                    // stay locked.
                    DeleteSave();

                    CreateWorld(seed);
                    ResetWorldView();

                    waiting.Destroy();
                });
            };
        }

        /// <summary>
        /// Public variant with no seed input. It creates a world from string.Empty without
        /// rebuilding the view. Cancel and decline both call cancel, and success runs after the
        /// waiting dialogue closes.
        /// </summary>
        public void ShowRandomizeWorldDialogue_NoInput(Action success, Action cancel)
        {
            var dialogue = DialogueBox.Show(
                GetPlayerInput(),
                "CARTOGRAPHER_MENU_DB_WARNING_TITLE",
                "CARTOGRAPHER_MENU_DB_WARNING_RANDOMIZE_DESC",
                DialogueButton.OkCancel,
                DialogueIcon.Warning);

            dialogue.Accept += () =>
            {
                var waiting = DialogueBox.Show(
                    GetPlayerInput(),
                    "CARTOGRAPHER_MENU_DB_CREATING_TITLE",
                    "CARTOGRAPHER_MENU_DB_CREATING_DESC",
                    DialogueButton.None);

                InvokeDelayed(0.3f, () =>
                {
                    DeleteSave();

                    CreateRandomWorld();
                    waiting.Destroy();

                    success?.Invoke();
                });
            };

            dialogue.Cancel += () =>
            {
                cancel.Invoke();
            };

            dialogue.Decline += () =>
            {
                cancel.Invoke();
            };
        }

        private void CreateIsland()
        {
            // A null map makes the editor open on a blank island, whereas EditIsland passes the
            // chosen map.
            MapEditorMenuPresenter.MAP_TO_EDIT = null;

            // Interaction and input are stopped before the 3.0 fade so nothing changes during the
            // transition. The editor scene load then destroys this presenter through
            // SceneManager_SceneLoaded.
            _view.CanvasGroup.Interactable = false;
            _suspend = true;

            Singleton<Fader>.Instance.FadeOut(3.0f, FadeMode.Solid, () =>
            {
                _mainMenuPresenter.LoadLevel((int)SceneIndex.MapEditor);
            });
        }

        private void EditIsland(Map map)
        {
            MapEditorMenuPresenter.MAP_TO_EDIT = map;

            _view.CanvasGroup.Interactable = false;
            _suspend = true;

            Singleton<Fader>.Instance.FadeOut(3.0f, FadeMode.Solid, () =>
            {
                _mainMenuPresenter.LoadLevel((int)SceneIndex.MapEditor);
            });
        }

        private void LoadPlayerMaps()
        {
            // Cleared on every rebuild, so deleted saves or a new world leave no stale locks.
            _reservedZoneIds.Clear();

            if (!_validSave)
            {
                return;
            }

            LoadPlayerMap(GameMode.World);
            LoadPlayerMap(GameMode.Survival);
            LoadPlayerMap(GameMode.Race);
        }

        private void LoadPlayerMap(GameMode mode)
        {
            if (!SaveManager.TryGetSaveFilePath(mode, out var saveFile))
            {
                return;
            }

            // Player data sits under Persistent.StrandedWorld in each mode's save file.
            var swJson = SaveManager.LoadSaveFileFast(saveFile)["Persistent"]["StrandedWorld"];

            var playersDataJson = swJson["PlayersData"];
            if (playersDataJson != null && playersDataJson.HasValues)
            {
                // An array yields each player entry directly. An object such as
                // {"p1":{"ZoneId":"A"}} needs a second Children() call to go from each property to
                // its value object, which then yields "A".
                IJEnumerable<JToken> jItems = playersDataJson.Children();
                if (playersDataJson.Type == JTokenType.Object)
                {
                    jItems = playersDataJson.Children().Children();
                }

                foreach (var jItem in jItems)
                {
                    string reservedZoneId = jItem["ZoneId"].ToObject<string>();
                    _reservedZoneIds.Add(reservedZoneId);
                }
            }
            else
            {
                // Missing or empty player data falls back to the single-zone format read by the
                // legacy helper; if that also fails, only an error is logged and nothing is
                // reserved.
                if (LegacyUtilities.LoadStrandedWorldPlayerZoneId_PreCoop(swJson, out var reservedZoneId))
                {
                    _reservedZoneIds.Add(reservedZoneId);
                }
                else
                {
                    Debug.LogError("LoadPlayerMap:: Could not load player data.");
                }
            }
        }

        private void UpdateMapsStatus()
        {
            // Covers every entry of MapList, not only the 49 shown as slots.
            foreach (var map in MapList)
            {
                UpdateMapStatus(map);
            }
        }

        private void UpdateMapStatus(Map map)
        {
            if (map == null)
            {
                return;
            }

            // Procedural maps keep whatever state they already have.
            if (!map.EditorData.Id.Contains("INTERNAL_PROCEDURAL"))
            {
                var templates = Maps.AllMapList;
                Map template = templates.FirstOrDefault(m => m.EditorData.Id == map.EditorData.Id && m.EditorData.Source == map.EditorData.Source);
                if (template != null)
                {
                    // The comparison uses the template with the same Id and Source. For example, a
                    // slot at 1.0 against a template at 1.2 is Older, while 1.3 against 1.2 is
                    // Current; a map with no template is Unavailable.
                    if (map.EditorData.VersionNumber < template.EditorData.VersionNumber)
                    {
                        map.EditorData.State = MapEditorData.EMapState.Older;
                    }
                    else
                    {
                        map.EditorData.State = MapEditorData.EMapState.Current;
                    }
                }
                else
                {
                    map.EditorData.State = MapEditorData.EMapState.Unavailable;
                }
            }
        }

        /// <summary>
        /// Returns false when one of slots 0 to 48 already holds the same Id, from the same Source
        /// when checkSource is true. For example, local "Reef" is refused when local "Reef" is
        /// placed, but is allowed beside remote "Reef".
        /// </summary>
        private bool ValidateDuplicateMap(Map newMap, bool checkSource = true)
        {
            for (int i = 0; i < 49; i++)
            {
                var map = MapList[i];
                if (map.EditorData.Id == newMap.EditorData.Id)
                {
                    if (!checkSource || map.EditorData.Source == newMap.EditorData.Source)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void DeleteSave()
        {
            // Saves are backed up before deletion; clearing _validSave stops LoadPlayerMaps from
            // reading saves that no longer exist.
            SaveManager.BackupSaveFiles("");
            SaveManager.DeleteSaveFiles();
            _validSave = false;
        }

        private void InvokeDelayed(float delay, Action callback)
        {
            // A null callback starts no coroutine.
            if (callback == null)
            {
                return;
            }

            // The coroutine belongs to this MonoBehaviour, so it stops if the object is destroyed
            // or deactivated before the delay ends.
            StartCoroutine(InvokeDelayed_Sequence(delay, callback));
        }

        private IEnumerator InvokeDelayed_Sequence(float delay, Action callback)
        {
            // Waits for the end of the current frame before timing, so anything shown in that
            // frame is rendered first.
            yield return new WaitForEndOfFrame();

            float timer = 0.0f;
            while (timer < delay)
            {
                // Unscaled time keeps the delay running even when Time.timeScale is 0. For
                // example, 0.3 at 60 frames per second takes about 18 frames after the
                // end-of-frame wait.
                timer += Time.unscaledDeltaTime;
                yield return null;
            }

            callback?.Invoke();
        }
    }
}
