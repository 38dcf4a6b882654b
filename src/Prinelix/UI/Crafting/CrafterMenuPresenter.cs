/*
 * Runs the full crafting menu for one player: it picks a category, lists that category's
 * subcategories and craftable combinations through a view adapter, and lets the player step
 * between categories, pin a combination or craft it. SetPlayer supplies the player, crafter and
 * holder, and it must run before Start, which reads the crafter's categories and wires events.
 * Show opens the menu, switches the player's input to the menu map and fades the view in; Hide
 * restores the input maps and closes the view. A category or subcategory switch fades a canvas
 * group out, rebuilds the content in the fade-out callback, then fades back in, and two flags
 * block overlapping clicks. The pinned combination stays on screen after the menu closes, and its
 * material counts are refreshed from the crafter's MaterialsUpdated event while the crafter polls.
 */
namespace Prinelix.UI.Crafting
{
    using Prinelix.Crafting;
    using Prinelix.Events;
    using Prinelix.Language;
    using Prinelix.PostEffects;
    using Prinelix.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class CrafterMenuPresenter : Prinelix.UI.ControllerBase, INeedPlayerComponent, ICloseOnFallthrough
    {
        /// <summary>
        /// Length in seconds of each fade-out and fade-in when switching category or subcategory;
        /// the first open uses its own 0.25 s.
        /// </summary>
        private const float FADE_TIME = 0.15f;

        public event Prinelix.EmptyEventHandler Opened;
        /// <summary>
        /// Notifies three audiences in order: C# subscribers such as the audio component, the
        /// UnityEvent assigned in the inspector, and the global EventManager. Closing is sent only
        /// to C# subscribers.
        /// </summary>
        protected virtual void OnOpened()
        {
            Opened?.Invoke();
            _opened?.Invoke();
            EventManager.RaiseEvent(new CrafterMenuOpenedEvent());
        }

        public event Prinelix.EmptyEventHandler Closed;
        protected virtual void OnClosed()
        {
            Closed?.Invoke();
        }

        public event Prinelix.EmptyEventHandler CategoryIncremented;
        protected virtual void OnCategoryIncremented()
        {
            CategoryIncremented?.Invoke();
        }

        public event Prinelix.EmptyEventHandler CategoryDecremented;
        protected virtual void OnCategoryDecremented()
        {
            CategoryDecremented?.Invoke();
        }

        [SerializeField] private CrafterMenuViewAdapterBase _view = null;
        /// <summary>
        /// Looked up in the player's UI canvas the first time a pin is attempted, and null until
        /// then.
        /// </summary>
        private PinnedComboViewBase _pinnedView = null;
        [SerializeField] private QuickCrafterMenuPresenter _quickCrafter = null;
        [SerializeField] private CraftingMaterialTooltipPresenter _tooltipPresenter = null;

        private IPlayer _player = null;
        /// <summary>
        /// Categories in the order used for next/previous stepping, which wraps around at both
        /// ends.
        /// </summary>
        private IList<CraftingCategory> _categories = null;
        /// <summary>
        /// Neighbours of the current category, recomputed by PopulateCategoryButtons each time a
        /// category is shown; the category click handlers read them once their fade-out finishes.
        /// </summary>
        private CraftingCategory _nextCategory = null;
        private CraftingCategory _previousCategory = null;
        private CraftingCategory _currentCategory = null;
        private CraftingSubcategory _currentSubcategory = null;
        /// <summary>
        /// Combination that is highlighted by the pointer or by keyboard selection. It is cleared
        /// when the list is rebuilt or the pointer leaves, so pinning acts only on a highlighted
        /// entry.
        /// </summary>
        private CraftingCombination _currentCombination = null;
        /// <summary>
        /// Combination shown in the pinned view outside the menu; null when nothing is pinned.
        /// </summary>
        private CraftingCombination _pinnedCombination = null;
        /// <summary>
        /// The crafter's materials grouped by type. They are fetched each time a category is shown
        /// and fill the Available counts of the listed combinations.
        /// </summary>
        private IDictionary<CraftingType, IList<IBase>> _availableMaterials = null;
        private IMenuEffectsController _menuEffects = null;
        private Crafter _crafter = null;
        private Holder _holder = null;

        /// <summary>
        /// Set when the category fade begins and cleared when it completes; while it is set,
        /// subcategory clicks are ignored.
        /// </summary>
        private bool _switchingCategory = false;
        /// <summary>
        /// Set when the combination fade begins and cleared when it completes; while it is set,
        /// next/previous category requests are ignored.
        /// </summary>
        private bool _switchingSubCategory = false;

        [SerializeField] private UnityEngine.Events.UnityEvent _opened = null;

        [SerializeField] UnityEngine.Events.UnityEvent _onHighlightedKnife = null;
        [SerializeField] UnityEngine.Events.UnityEvent _onPinnedKnife = null;

        IPlayer INeedPlayerComponent.Player => _player;

        /// <summary>
        /// Depends on SetPlayer having run, because _crafter comes from the player. A missing view
        /// is replaced with the null adapter so later calls need no checks. The first category and
        /// its first subcategory become the starting selection. The final Hide closes the view if
        /// it starts visible, without refreshing the player UI.
        /// </summary>
        private void Start()
        {
            if (_view == null)
            {
                Debug.LogError("CrafterMenuPresenter:: No view component assigned!");
                _view = NullCrafterMenuViewAdapter.Instance;
            }

            _categories = _crafter.CraftingCombinations.Categories;
            _currentCategory = _categories.FirstOrDefault_NonAlloc();
            _currentSubcategory = _currentCategory.Subcategories.FirstOrDefault_NonAlloc();

            SetControlEvents();

            _quickCrafter.CrafterKeyFellThrough += QuickCrafter_CraftingKeyFellThrough;

            _crafter.Crafted += Crafter_Crafted;
            _crafter.MaterialsUpdated += Crafter_MaterialsUpdated;

            Hide();
        }

        /// <summary>
        /// Uses the same fallback as Start: a view of any other adapter type logs an error and is
        /// replaced with the null adapter.
        /// </summary>
        public override void SetView(ViewAdapterBase view)
        {
            _view = view as CrafterMenuViewAdapterBase;
            if (_view == null)
            {
                Debug.LogError("CrafterMenuPresenter:: No view component assigned!");
                _view = NullCrafterMenuViewAdapter.Instance;
            }
        }

        /// <summary>
        /// Caches the player's crafter and holder for the rest of the menu's life. The menu effects
        /// controller is taken from the player's camera, and a null object stands in when none is
        /// found so Show and Hide can call it without checks.
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _crafter = _player.Crafter;
            _holder = _player.Holder;
            IMenuEffectsController menuEffects = _player.PlayerCamera.Camera.GetComponent<MainMenuEffectsController>();
            _menuEffects = menuEffects ?? NullObject<NullMenuEffectsController>.Instance;
            _player.PlayerSkills.SkillLevelIncreased += PlayerSkills_SkillLevelIncreased;
        }

        /// <summary>
        /// The player or its skills may already be destroyed during teardown, so they are checked
        /// before unsubscribing; the quick crafter and the crafter are unsubscribed without a
        /// check.
        /// </summary>
        private void OnDestroy()
        {
            if (!_player.IsNullOrDestroyed() && !_player.PlayerSkills.IsNullOrDestroyed())
            {
                _player.PlayerSkills.SkillLevelIncreased -= PlayerSkills_SkillLevelIncreased;
            }

            _quickCrafter.CrafterKeyFellThrough -= QuickCrafter_CraftingKeyFellThrough;

            _crafter.Crafted -= Crafter_Crafted;
            _crafter.MaterialsUpdated -= Crafter_MaterialsUpdated;

            ClearControlEvents();
        }

        private void SetControlEvents()
        {
            _view.NextCategoryButton.Click += NextCategoryButton_Click;
            _view.PreviousCategoryButton.Click += PreviousCategoryButton_Click;
        }

        private void ClearControlEvents()
        {
            _view.NextCategoryButton.Click -= NextCategoryButton_Click;
            _view.PreviousCategoryButton.Click -= PreviousCategoryButton_Click;
        }

        /// <summary>
        /// Reads input only while the menu is visible. Knock-out and Escape close the menu with a
        /// UI refresh. The category and pin actions reuse the click handlers and pass null as
        /// sender, which those handlers ignore.
        /// </summary>
        private void Update()
        {
            if (!_view.Visible)
            {
                return;
            }

            if (_view.Visible && _player.Statistics.KnockedOut)
            {
                Hide(true);
            }

            if (_player.Input.GetButtonDown(REInput.Action.Escape))
            {
                Hide(true);
            }

            if (_player.Input.GetButtonDown(REInput.Action.QuickCraftingCategoryPrevious))
            {
                PreviousCategoryButton_Click(null);
            }

            if (_player.Input.GetButtonDown(REInput.Action.QuickCraftingCategoryNext))
            {
                NextCategoryButton_Click(null);
            }

            if (_player.Input.GetButtonDown(REInput.Action.QuickCraftingMenuPinned))
            {
                PinCurrentCombination();
            }
        }

        /// <summary>
        /// The quick crafter's crafting key toggles this menu: it closes the menu if it is open and
        /// otherwise tries to open it.
        /// </summary>
        private void QuickCrafter_CraftingKeyFellThrough()
        {
            if (_view.Visible)
            {
                Hide(true);
                return;
            }

            Show();
        }

        /// <summary>
        /// Crafting the pinned combination unpins it and hides the pinned view; any other craft
        /// leaves the pin alone.
        /// </summary>
        private void Crafter_Crafted(CraftingCombination combination)
        {
            if (combination == _pinnedCombination)
            {
                _pinnedView?.Hide();
                _pinnedCombination = null;
            }
        }

        /// <summary>
        /// Keeps the pinned view's counts current, and a material type missing from the map counts
        /// as 0. For example, if the map holds 3 items under a material's type, that material's
        /// Available becomes 3.
        /// </summary>
        private void Crafter_MaterialsUpdated(IDictionary<CraftingType, IList<IBase>> materials)
        {
            if (_pinnedCombination == null)
            {
                return;
            }

            foreach (MaterialInfo material in _pinnedCombination.GetInfo().Materials)
            {
                material.Available.Value = materials.TryGetValue(material.Type, out IList<IBase> storables) ? storables.Count : 0;
            }
        }

        /// <summary>
        /// Refuses to open while the player is knocked out, the game is paused or a cutscene is
        /// running.
        /// </summary>
        public void Show()
        {
            if (_player.Statistics.KnockedOut || MainMenuPresenter.Instance.IsGamePaused || _player.Movement.IsInCutscene)
            {
                return;
            }

            // The category follows the held object. With nothing held, it is the first category.
            // If the held object's crafting type differs from the current category's required
            // tool, it is the first category that requires that type, or the first category if
            // none does. Otherwise the current category is kept.
            var selectedCategory = _currentCategory;
            if (_holder.CurrentObject.IsNullOrDestroyed())
            {
                selectedCategory = _categories.FirstOrDefault_NonAlloc();
            }
            else
            {
                if (_holder.CurrentObject.CraftingType != _currentCategory.ToolRequired)
                {
                    selectedCategory = _categories.FirstOrDefault(cat => cat.ToolRequired == _holder.CurrentObject.CraftingType) ?? _categories.FirstOrDefault_NonAlloc();
                }
            }

            // Prepares the menu's background effect with the view's blur mask before showing it.
            _menuEffects.SetMaskTexture(_view.BlurMaskTexture);
            _menuEffects.Show();

            OnOpened();
            Show(selectedCategory);

            // The whole menu starts at alpha 0 and fades to 1 over 0.25 s, after FadeIn's 0.1 s
            // delay.
            FadeCanvasGroup_OnBegin();
            FadeIn(FadeCanvasGroup_OnUpdate, FadeCanvasGroup_OnComplete, time: 0.25f);
        }

        /// <summary>
        /// Shows one category, and it is also called for every next/previous step. If the category
        /// needs a tool the player isn't holding, it tries to select that tool from the holder's
        /// storage. If there is no such tool or the selection fails, the combinations are still
        /// listed but can't be used, and an info label names the required tool.
        /// </summary>
        public void Show(CraftingCategory category)
        {
            var categoryChanged = _currentCategory != category;
            _currentCategory = category;
            var rightCategory = true;

            // A category whose ToolRequired equals the None/None pair needs no tool, so
            // rightCategory stays true.
            if (!category.ToolRequired.Equals(AttributeType.None, InteractiveType.None))
            {
                if (_holder.CurrentObject.IsNullOrDestroyed() || (!_holder.CurrentObject.IsNullOrDestroyed() && _holder.CurrentObject.CraftingType != category.ToolRequired))
                {
                    rightCategory = false;

                    IPickupable tool = ((IStorage<IPickupable>)_holder.Storage).Get<IPickupable>(category.ToolRequired);
                    if (!tool.IsNullOrDestroyed())
                    {
                        rightCategory = _holder.ReplicatedSelect(tool);
                    }
                }
            }

            if (!rightCategory)
            {
                _view.InfoLabel.Text = Localization.GetLanguageHandler().Localize("CRAFTING_MENU_TOOL_REQUIRED", category.ToolRequired.ToString(), category.Term);
            }

            // Fetched before the list is rebuilt, because CreateCombinations reads these counts.
            _availableMaterials = _crafter.ReplicatedGetCraftingMaterials();

            _view.CategoryLabel.Text = category.Term;
            _view.InfoContainer.Active = !rightCategory;
            // Must be set before PopulateSubcategory, because each combination button is
            // initialized with this interactable flag.
            _view.CombinationsCanvasGroup.Interactable = rightCategory;

            PopulateCategoryButtons();
            CreateSubcategoryButtons();

            // A new category resets both scroll views and drops the old subcategory, so the new
            // category's first subcategory is shown. Showing the same category again keeps the
            // chosen subcategory.
            if (categoryChanged)
            {
                ResetSubcategoryScrollview();
                ResetCombinationScrollview();
                _currentSubcategory = null;
            }

            _currentSubcategory = _currentSubcategory ?? _currentCategory.Subcategories.FirstOrDefault_NonAlloc();
            PopulateSubcategory();

            // The input maps, the cursor and the quick crafter's ability to open change only when
            // the menu goes from hidden to visible, so category steps while it is open don't
            // repeat them. Hide reverses each one.
            if (!_view.Visible)
            {
                _player.Input.SetAndCacheMapsEnabled(false, REInput.Map.Player);
                _player.Input.SetAndCacheMapsEnabled(true, REInput.Map.QuickCraftingMenu);
                _player.Input.SetCursorEnabled(true);
                _player.PlayerUI.Refresh(RefreshUIMode.Clear);

                _view.Show();

                _quickCrafter.CanOpen = false;
            }

            ((IButtonViewAdapter)GetSubcategoryButton()).Select();
        }

        /// <summary>
        /// Does nothing if the menu is already hidden. The refresh flag asks the player UI to
        /// refresh: crafting from a combination passes false, while Escape, knock-out and the key
        /// toggle pass true.
        /// </summary>
        public void Hide(bool refresh = false)
        {
            if (_view.Visible)
            {
                _player.Input.SetAndCacheMapsEnabled(true, REInput.Map.Player);
                _player.Input.SetAndCacheMapsEnabled(false, REInput.Map.QuickCraftingMenu);
                _player.Input.SetCursorEnabled(false);

                if (refresh)
                {
                    _player.PlayerUI.Refresh(RefreshUIMode.Refresh);
                }

                OnClosed();

                _tooltipPresenter.Hide();
                _menuEffects.Hide();
                _view.Hide();

                _quickCrafter.CanOpen = true;
            }
        }

        void ICloseOnFallthrough.Close()
        {
            Hide(true);
        }

        /// <summary>
        /// Finds the button whose Name matches the current subcategory's Name and falls back to the
        /// first button. Show selects the result so that keyboard or gamepad navigation starts
        /// there.
        /// </summary>
        public TMPCraftingSubcategoryButtonViewAdapter GetSubcategoryButton()
        {
            foreach (TMPCraftingSubcategoryButtonViewAdapter button in _view.SubcategoryButtons)
            {
                if (button.Name == _currentSubcategory.Name)
                {
                    return button;
                }
            }

            return _view.SubcategoryButtons.FirstOrDefault_NonAlloc();
        }

        /// <summary>
        /// Wraps in both directions. With 3 categories and the current one at index 2, next is
        /// index 0 and previous is index 1; at index 0, previous is index 2. If the current
        /// category isn't in the list, IndexOf gives -1, so next is index 0 and previous is the
        /// last index.
        /// </summary>
        private void PopulateCategoryButtons()
        {
            var currentCategoryIndex = _categories.IndexOf(_currentCategory);

            var nextCategoryIndex = currentCategoryIndex + 1;
            if (nextCategoryIndex > _categories.Count - 1)
            {
                nextCategoryIndex = 0;
            }

            var previousCategoryIndex = currentCategoryIndex - 1;
            if (previousCategoryIndex < 0)
            {
                previousCategoryIndex = _categories.Count - 1;
            }

            _nextCategory = _categories[nextCategoryIndex];
            _previousCategory = _categories[previousCategoryIndex];

            _view.NextCategoryButton.Text = _nextCategory.Term;
            _view.PreviousCategoryButton.Text = _previousCategory.Term;
        }

        /// <summary>
        /// Rebuilds the subcategory row from scratch each time a category is shown, and wires every
        /// button to all five handlers.
        /// </summary>
        private void CreateSubcategoryButtons()
        {
            _view.DestroySubcategoryButtons();

            using (new UserInterfaceContext(_player.PlayerUI.UserInterface))
            {
                foreach (CraftingSubcategory subcategory in _currentCategory.Subcategories)
                {
                    var subcategoryButton = _view.CreateSubcategoryButton();
                    subcategoryButton.Initialize(subcategory);
                    subcategoryButton.Click += SubcategoryButton_Click;
                    subcategoryButton.Selected += SubcategoryButton_Selected;
                    subcategoryButton.Deselected += SubcategoryButton_Deselected;
                    subcategoryButton.MouseEnter += SubcategoryButton_MouseEnter;
                    subcategoryButton.MouseLeave += SubcategoryButton_MouseLeave;
                }
            }
        }

        /// <summary>
        /// Needs a non-null _currentSubcategory; Show sets it to the first subcategory when none is
        /// chosen.
        /// </summary>
        private void PopulateSubcategory()
        {
            CreateCombinations(_currentSubcategory.Combinations);
            _view.SetNavigation(_currentSubcategory);
        }

        /// <summary>
        /// Dynamic combinations are skipped and get no button. For each other combination, every
        /// material's Available count is filled from _availableMaterials (0 for a missing type)
        /// before its button is created, and the button receives the player's current craftsmanship
        /// level.
        /// </summary>
        private void CreateCombinations(IEnumerable<CraftingCombination> combinations)
        {
            _currentCombination = null;

            _view.DestroyCombinationButtons();

            using (new UserInterfaceContext(_player.PlayerUI.UserInterface))
            {
                foreach (CraftingCombination combination in combinations)
                {
                    if (!combination.IsDynamic)
                    {
                        foreach (MaterialInfo material in combination.GetInfo().Materials)
                        {
                            material.Available.Value = _availableMaterials.TryGetValue(material.Type, out IList<IBase> storables) ? storables.Count : 0;
                        }

                        var combinationButton = _view.CreateCombinationButton();
                        combinationButton.Initialize(combination, _tooltipPresenter, _view.CombinationsCanvasGroup.Interactable);
                        combinationButton.SetCraftsmanshipLevel(_player.PlayerSkills.CraftsmanshipLevel);

                        combinationButton.Click += CombinationButton_Click;
                        combinationButton.Selected += CombinationButton_Selected;
                        combinationButton.MouseEnter += CombinationButton_MouseEnter;
                        combinationButton.MouseLeave += CombinationButton_MouseLeave;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the menu without a UI refresh, then asks the crafter to craft the clicked
        /// combination.
        /// </summary>
        private void CombinationButton_Click(CombinationButtonPresenter sender)
        {
            Hide(false);
            _crafter.ReplicatedCraft(sender.Combination);
        }

        private void CombinationButton_SecondaryClick(CombinationButtonPresenter sender)
        {
            PinCurrentCombination();
        }

        /// <summary>
        /// Scrolls the list so the selected button is in view. Highlighting a knife combination
        /// fires the knife event assigned in the inspector.
        /// </summary>
        private void CombinationButton_Selected(CombinationButtonPresenter sender)
        {
            _currentCombination = sender.Combination;
            _view.Scrollview.FocusElement(sender.transform);

            if (_currentCombination.CraftingType.InteractiveType == InteractiveType.TOOLS_KNIFE)
            {
                _onHighlightedKnife?.Invoke();
            }
        }

        /// <summary>
        /// Hovering also marks the combination as current, so the pin action applies to the hovered
        /// entry. The tooltip text gets the pin action's controller glyph for this player.
        /// </summary>
        private void CombinationButton_MouseEnter(CombinationButtonPresenter sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            _currentCombination = sender.Combination;

            var tooltip = Localization.GetLanguageHandler().Localize("CRAFTING_MENU_PIN");
            tooltip = PlatformLocalization.GetHandler().SubstituteControllerGlyphs(tooltip, _player.Id, REInput.Action.QuickCraftingMenuPinned);

            _tooltipPresenter.Show(tooltip, CraftingTooltipType.Info, eventData);

            if (_currentCombination.CraftingType.InteractiveType == InteractiveType.TOOLS_KNIFE)
            {
                _onHighlightedKnife?.Invoke();
            }
        }

        private void CombinationButton_MouseLeave(CombinationButtonPresenter sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            _tooltipPresenter.Hide();
            _currentCombination = null;
        }

        /// <summary>
        /// The sender arrives as object because the button raises Selected with itself.
        /// </summary>
        private void SubcategoryButton_Selected(object sender)
        {
            var subcategoryButton = sender as TMPCraftingSubcategoryButtonViewAdapter;
            _tooltipPresenter.Show(subcategoryButton.Subcategory.Term, CraftingTooltipType.Info, subcategoryButton.transform.position);
        }

        private void SubcategoryButton_Deselected(TMPCraftingSubcategoryButtonViewAdapter sender)
        {
            _tooltipPresenter.Hide();
        }

        private void SubcategoryButton_MouseEnter(TMPCraftingSubcategoryButtonViewAdapter sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            _tooltipPresenter.Show(sender.Subcategory.Term, CraftingTooltipType.Info, eventData);
        }

        private void SubcategoryButton_MouseLeave(TMPCraftingSubcategoryButtonViewAdapter sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            _tooltipPresenter.Hide();
        }

        /// <summary>
        /// The sender is the CraftingSubcategory, not the button, because the subcategory button's
        /// PerformClick raises Click with its Subcategory. Clicks are ignored while a category fade
        /// is running. The combinations fade out, the subcategory is swapped and rebuilt in the
        /// fade-out callback, and then they fade back in.
        /// </summary>
        private void SubcategoryButton_Click(object sender)
        {
            if (_switchingCategory)
            {
                return;
            }

            FadeCombinationCanvasGroup_OnBegin();
            FadeOut(FadeCombinationCanvasGroup_OnUpdate, delegate () {
                _currentSubcategory = (CraftingSubcategory)sender;
                PopulateSubcategory();
                FadeIn(FadeCombinationCanvasGroup_OnUpdate, FadeCombinationCanvasGroup_OnComplete, time: FADE_TIME);
            }, time: FADE_TIME);
        }

        /// <summary>
        /// Ignored while a combination fade is running. The category group fades out,
        /// Show(_nextCategory) runs in the fade-out callback, and the group fades back in.
        /// CategoryIncremented fires right away, not after the fade.
        /// </summary>
        private void NextCategoryButton_Click(object sender)
        {
            if (_switchingSubCategory)
            {
                return;
            }

            FadeCategoryCanvasGroup_OnBegin();
            FadeOut(FadeCategoryCanvasGroup_OnUpdate, delegate () {
                var category = _nextCategory;
                Show(category);
                FadeIn(FadeCategoryCanvasGroup_OnUpdate, FadeCategoryCanvasGroup_OnComplete, time: FADE_TIME);
            }, time: FADE_TIME);

            OnCategoryIncremented();
        }

        /// <summary>
        /// Mirrors the next-category handler, using _previousCategory and raising
        /// CategoryDecremented.
        /// </summary>
        private void PreviousCategoryButton_Click(object sender)
        {
            if (_switchingSubCategory)
            {
                return;
            }

            FadeCategoryCanvasGroup_OnBegin();
            FadeOut(FadeCategoryCanvasGroup_OnUpdate, delegate () {
                var category = _previousCategory;
                Show(category);
                FadeIn(FadeCategoryCanvasGroup_OnUpdate, FadeCategoryCanvasGroup_OnComplete, time: FADE_TIME);
            }, time: FADE_TIME);

            OnCategoryDecremented();
        }

        /// <summary>
        /// Toggles the pin. Nothing happens if the player's canvas has no pinned view, if there is
        /// no current combination, or if that combination is locked or dynamic. Pinning the
        /// combination that is already pinned unpins it and ends material polling. Pinning a
        /// different one replaces the shown combo and starts polling, which drives
        /// Crafter_MaterialsUpdated.
        /// </summary>
        private void PinCurrentCombination()
        {
            if (_pinnedView == null)
            {
                _pinnedView = _player.PlayerUI.Canvas.GetComponentInChildren<PinnedComboViewBase>();
            }

            if (_pinnedView == null || _currentCombination == null || _currentCombination.IsLocked || _currentCombination.IsDynamic)
            {
                return;
            }

            _pinnedView.Hide();
            if (_pinnedCombination == _currentCombination)
            {
                _pinnedCombination = null;
                _crafter.EndPollMaterials();
                return;
            }

            _pinnedCombination = _currentCombination;

            if (_pinnedCombination != null)
            {
                _pinnedView.SetCombo(_pinnedCombination.GetInfo());
                _pinnedView.SetCurrentCraftsmanshipLevel(_player.PlayerSkills.CraftsmanshipLevel);
                _pinnedView.SetRequiredCraftsmanshipLevel(_pinnedCombination.CraftsmanshipLevelRequired);
                _pinnedView.Show();

                _crafter.BeginPollMaterials();

                if (_pinnedCombination.CraftingType.InteractiveType == InteractiveType.TOOLS_KNIFE)
                {
                    _onPinnedKnife?.Invoke();
                }
            }
        }

        /// <summary>
        /// Updates the pinned view's current craftsmanship level, but only while something is
        /// pinned and the pinned view is visible.
        /// </summary>
        private void PlayerSkills_SkillLevelIncreased(object sender, EventArgs e)
        {
            if (_pinnedCombination == null)
            {
                return;
            }

            if (!_pinnedView.Visible)
            {
                return;
            }

            var skills = sender as PlayerSkills;
            if (sender == null)
            {
                return;
            }

            _pinnedView.SetCurrentCraftsmanshipLevel(skills.CraftsmanshipLevel);
        }

        /// <summary>
        /// First cancels every tween on this GameObject, so a new fade replaces one that is still
        /// running. Because time scale is ignored, fades run at normal speed even when the time
        /// scale is 0. The value goes from 0 to 1 after a 0.1 s delay, with a cubic ease-out.
        /// </summary>
        private void FadeIn(Action<float> onUpdate, Action onComplete, float time)
        {
            LeanTween.cancel(gameObject);
            _ = LeanTween.value(gameObject, onUpdate, 0f, 1f, time)
                                  .setDelay(0.1f)
                                  .setEase(LeanTweenType.easeOutCubic)
                                  .setOnComplete(onComplete)
                                  .setIgnoreTimeScale(true);
        }

        /// <summary>
        /// Works like FadeIn but goes from 1 to 0 with no delay; its onComplete is where the
        /// content swap happens.
        /// </summary>
        private void FadeOut(Action<float> onUpdate, Action onComplete, float time)
        {
            LeanTween.cancel(gameObject);
            _ = LeanTween.value(gameObject, onUpdate, 1f, 0f, time)
                                  .setEase(LeanTweenType.easeOutCubic)
                                  .setOnComplete(onComplete)
                                  .setIgnoreTimeScale(true);
        }

        private void FadeCanvasGroup_OnBegin()
        {
            _view.CanvasGroup.Alpha = 0f;
        }

        private void FadeCanvasGroup_OnUpdate(float value)
        {
            _view.CanvasGroup.Alpha = value;
        }

        private void FadeCanvasGroup_OnComplete()
        {
        }

        /// <summary>
        /// Each begin/complete pair sets and clears one switch flag, and each update step writes
        /// the tween value to its canvas group's alpha.
        /// </summary>
        private void FadeCategoryCanvasGroup_OnBegin()
        {
            _switchingCategory = true;
        }

        private void FadeCategoryCanvasGroup_OnUpdate(float value)
        {
            _view.CategoryCanvasGroup.Alpha = value;
        }

        private void FadeCategoryCanvasGroup_OnComplete()
        {
            _switchingCategory = false;
        }

        private void FadeCombinationCanvasGroup_OnBegin()
        {
            _switchingSubCategory = true;
        }

        private void FadeCombinationCanvasGroup_OnUpdate(float value)
        {
            _view.CombinationsCanvasGroup.Alpha = value;
        }

        private void FadeCombinationCanvasGroup_OnComplete()
        {
            _switchingSubCategory = false;
        }

        /// <summary>
        /// Called when the category changes, so the new combination list starts from a fixed scroll
        /// position.
        /// </summary>
        private void ResetCombinationScrollview()
        {
            _view.Scrollview.NormalizedVerticalPosition = 1f;
        }

        private void ResetSubcategoryScrollview()
        {
            _view.SubcategoriesScrollview.NormalizedHorizontalPosition = 1f;
        }
    }
}
