/*
 * Unity-backed crafter menu view that spawns subcategory and combination buttons from prefabs
 * under their containers, tracks them in lists and links them for directional navigation. Show
 * activates the panel before the base Show; Hide deactivates it and destroys the spawned buttons.
 * SetNavigation should run after the buttons exist: subcategory buttons form a row beneath the
 * category arrows, and combination buttons form a column below the current subcategory in which
 * locked combinations are skipped as targets.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Prinelix.Crafting;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.UI.Crafting
{
    public class TMPCrafterMenuViewAdapter : CrafterMenuViewAdapterBase
    {
        /// <summary>
        /// Root object that Show and Hide switch on and off.
        /// </summary>
        [SerializeField] private GameObject _crafterPanel;
        [SerializeField] private UCanvasGroupViewAdapter _canvasGroup;
        [SerializeField] private UCanvasGroupViewAdapter _categoryCanvasGroup;
        [SerializeField] private UCanvasGroupViewAdapter _combinationsCanvasGroup;
        [SerializeField] private UScrollviewViewAdapter _scrollview;
        [SerializeField] private UScrollviewViewAdapter _subcategoriesScrollview;
        [SerializeField] private TMPLabelViewAdapter _categoryLabel;
        [SerializeField] private GameObjectViewAdapter _infoContainer;
        [SerializeField] private TMPLabelViewAdapter _infoLabel;
        [SerializeField] private TransformViewAdapter _categoryButtonContainer;
        [SerializeField] private TMPLabelButtonViewAdapter _nextCategoryButton;
        [SerializeField] private TMPLabelButtonViewAdapter _previousCategoryButton;
        [SerializeField] private TMPCraftingSubcategoryButtonViewAdapter _subcategoryButtonPrefab;
        [SerializeField] private Transform _subcategoriesContainer;
        [SerializeField] private CombinationButtonPresenter _combinationButtonPrefab;
        [SerializeField] private Transform _combinationsContainer;
        [SerializeField] private Texture2D _blurMaskTexture;

        /// <summary>
        /// Mirrors the children spawned under _subcategoriesContainer; each Destroy method clears
        /// the container and its list together.
        /// </summary>
        private List<TMPCraftingSubcategoryButtonViewAdapter> _subcategoryButtons = new List<TMPCraftingSubcategoryButtonViewAdapter>();
        private List<CombinationButtonPresenter> _combinationButtons = new List<CombinationButtonPresenter>();

        public override ICanvasGroupViewAdapter CanvasGroup => _canvasGroup;
        public override ICanvasGroupViewAdapter CategoryCanvasGroup => _categoryCanvasGroup;
        public override ICanvasGroupViewAdapter CombinationsCanvasGroup => _combinationsCanvasGroup;
        public override IScrollviewViewAdapter Scrollview => _scrollview;
        public override IScrollviewViewAdapter SubcategoriesScrollview => _subcategoriesScrollview;
        public override ILabelViewAdapter CategoryLabel => _categoryLabel;
        public override IGameObjectViewAdapter InfoContainer => _infoContainer;
        public override ILabelViewAdapter InfoLabel => _infoLabel;
        public override ITransformViewAdapter CategoryButtonContainer => _categoryButtonContainer;
        public override ILabelButtonViewAdapter NextCategoryButton => _nextCategoryButton;
        public override ILabelButtonViewAdapter PreviousCategoryButton => _previousCategoryButton;
        public override Texture2D BlurMaskTexture => _blurMaskTexture;
        public override IList<TMPCraftingSubcategoryButtonViewAdapter> SubcategoryButtons => _subcategoryButtons;
        public override IList<CombinationButtonPresenter> CombinationButtons => _combinationButtons;

        public override void Show()
        {
            _crafterPanel.SetActive(true);
            base.Show();
        }

        public override void Hide()
        {
            _crafterPanel.SetActive(false);
            DestroySubcategoryButtons();
            DestroyCombinationButtons();
            base.Hide();
        }

        /// <summary>
        /// Each new button becomes the first sibling, so the newest is first in the layout but last
        /// in _subcategoryButtons, matching SetNavigation where the next list entry is the Left
        /// neighbour.
        /// </summary>
        public override TMPCraftingSubcategoryButtonViewAdapter CreateSubcategoryButton()
        {
            TMPCraftingSubcategoryButtonViewAdapter subcategoryButton = GameObject.Instantiate(_subcategoryButtonPrefab);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // container.
            subcategoryButton.transform.SetParent(_subcategoriesContainer.transform, false);
            subcategoryButton.transform.SetAsFirstSibling();
            _subcategoryButtons.Add(subcategoryButton);

            return subcategoryButton;
        }

        public override CombinationButtonPresenter CreateCombinationButton()
        {
            CombinationButtonPresenter combinationButton = GameObject.Instantiate(_combinationButtonPrefab);
            // Combination buttons keep the same order in the list and among siblings.
            combinationButton.transform.SetParent(_combinationsContainer.transform, false);
            _combinationButtons.Add(combinationButton);
            
            return combinationButton;
        }

        public override void DestroySubcategoryButtons()
        {
            // Removes every child of the container, not only tracked buttons, using the immediate
            // variant, unlike DestroyCombinationButtons.
            _subcategoriesContainer.transform.DestroyAllChildrenImmediate();
            _subcategoryButtons.Clear();
        }

        public override void DestroyCombinationButtons()
        {
            _combinationsContainer.transform.DestroyAllChildren();
            _combinationButtons.Clear();
        }

        public override void SetNavigation(CraftingSubcategory currentSubcategory)
        {
            // The button whose subcategory name matches the current one is the entry point from
            // the category buttons and the top combination; a null current subcategory matches
            // only a button whose subcategory name is null.
            Transform firstSubcategoryButton = _subcategoryButtons.FirstOrDefault(subcategoryButton => subcategoryButton.Subcategory.Name == currentSubcategory?.Name)?.transform;
            // Entry point into the combination column: the first unlocked combination in list
            // order, or null if none is unlocked.
            Transform firstCombinationButton = _combinationButtons.FirstOrDefault(combinationButton => combinationButton.Combination.Unlocked)?.transform;

            for (int i = 0; i < _subcategoryButtons.Count; i++)
            {
                TMPCraftingSubcategoryButtonViewAdapter subcategoryButton = _subcategoryButtons[i];
                // Every subcategory button goes Up to the next-category button.
                subcategoryButton.transform.SetNavigation(NavigationDirection.Up, _nextCategoryButton.transform);
                // Down enters the combinations only while their canvas group is interactable and
                // one is unlocked; otherwise Down is set to null.
                subcategoryButton.transform.SetNavigation(NavigationDirection.Down,
                    (CombinationsCanvasGroup.Interactable && firstCombinationButton != null)
                        ? firstCombinationButton
                        : null);

                // The last index has no Left neighbour and index 0 no Right one, so the row's ends
                // get null; with three buttons, index 1 has Left 2 and Right 0.
                int leftSubcategoryIndex = i + 1;
                TMPCraftingSubcategoryButtonViewAdapter leftSubcategoryButton = (leftSubcategoryIndex < _subcategoryButtons.Count)
                    ? _subcategoryButtons[leftSubcategoryIndex]
                    : null;
                subcategoryButton.SetNavigation(NavigationDirection.Left, leftSubcategoryButton);

                int rightSubcategoryIndex = i - 1;
                TMPCraftingSubcategoryButtonViewAdapter rightSubcategoryButton = (rightSubcategoryIndex >= 0)
                    ? _subcategoryButtons[rightSubcategoryIndex]
                    : null;
                subcategoryButton.SetNavigation(NavigationDirection.Right, rightSubcategoryButton);
            }

            for (int i = 0; i < _combinationButtons.Count; i++)
            {
                Component combinationButton = _combinationButtons[i];

                // Up goes to the nearest unlocked button above; if none, it goes to the current
                // subcategory button. With unlocked, locked, unlocked at 0..2, button 2 goes Up to
                // 0 and button 0 goes Up to the subcategory.
                int upperCombinationIndex = GetPreviousCombination(_combinationButtons, i);
                Transform upperSubCategoryTransform = (upperCombinationIndex != -1)
                    ? _combinationButtons[upperCombinationIndex].transform
                    : firstSubcategoryButton;
                combinationButton.transform.SetNavigation(NavigationDirection.Up, upperSubCategoryTransform);

                // Down goes to the nearest unlocked button below, or null at the bottom; in the
                // same example, buttons 0 and 1 both go Down to 2.
                int downerCombinationIndex = GetNextCombination(_combinationButtons, i);
                Transform downerPresetTransform = (downerCombinationIndex != -1)
                    ? _combinationButtons[downerCombinationIndex].transform
                    : null;
                combinationButton.transform.SetNavigation(NavigationDirection.Down, downerPresetTransform);
            }

            // The two category buttons point at each other horizontally and both go Down to the
            // current subcategory button, which may be null.
            _nextCategoryButton.transform.SetNavigation(NavigationDirection.Left, _previousCategoryButton.transform);
            _nextCategoryButton.transform.SetNavigation(NavigationDirection.Down, firstSubcategoryButton);

            _previousCategoryButton.transform.SetNavigation(NavigationDirection.Right, _nextCategoryButton.transform);
            _previousCategoryButton.transform.SetNavigation(NavigationDirection.Down, firstSubcategoryButton);
        }

        /// <summary>
        /// Returns the first index after startingIndex whose combination is unlocked, or -1; each
        /// recursive call moves one index, so depth grows with a run of locked entries.
        /// </summary>
        private int GetNextCombination(IList<CombinationButtonPresenter> combinationButtons, int startingIndex)
        {
            int index = startingIndex + 1;
            if (index < combinationButtons.Count)
            {
                if (!combinationButtons[index].Combination.Unlocked)
                {
                    return GetNextCombination(combinationButtons, index);
                }
                else
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Mirror of GetNextCombination, moving toward index 0 and returning -1 when no earlier
        /// unlocked combination exists.
        /// </summary>
        private int GetPreviousCombination(IList<CombinationButtonPresenter> combinationButtons, int startingIndex)
        {
            int index = startingIndex - 1;
            if (index >= 0)
            {
                if (!combinationButtons[index].Combination.Unlocked)
                {
                    return GetPreviousCombination(combinationButtons, index);
                }
                else
                {
                    return index;
                }
            }

            return -1;
        }
    }
}
