/*
 * Presents one crafting combination as a button. Initialize fills the view from the combination
 * and builds one child material presenter per required material. It also records whether every
 * material is available in the required amount. A click on the button or on any material child
 * goes through Button_Click, which raises Click only when all of these hold: the button is
 * enabled, the materials suffice, the canvas group is interactable, and the combination is neither
 * locked nor limited. Right-clicks, pointer enter/exit and selection are forwarded as events, and
 * hovering a material shows or hides a tooltip through the shared tooltip presenter. Initialize
 * must run first, because clicks, SetCraftsmanshipLevel and OnDestroy read the combination, view
 * wiring or tooltip presenter it stores.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.Crafting
{
	public class CombinationButtonPresenter : MonoBehaviour, ISelectHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField]
		private CombinationButtonViewAdapterBase _view;

		private CraftingCombination _combination;
		public CraftingCombination Combination => _combination;

		private CraftingMaterialTooltipPresenter _tooltipPresenter;
		private bool _enabled;
		private bool _valid;

		public event System.Action<CombinationButtonPresenter> Click;
		public event System.Action<CombinationButtonPresenter> SecondaryClick;
		public event System.Action<CombinationButtonPresenter, PointerEventData> MouseEnter;
		public event System.Action<CombinationButtonPresenter, PointerEventData> MouseLeave;
		public event System.Action<CombinationButtonPresenter> Selected;

		public void Initialize(CraftingCombination combination, CraftingMaterialTooltipPresenter tooltipPresenter, bool enabled)
		{
			_tooltipPresenter = tooltipPresenter;
			_combination = combination;
			_enabled = enabled;

			// name
			_view.NameLabel.Text = _combination.Term;

			_view.Icon.Sprite = _combination.Sprite;

			var locked = _combination.IsLocked;
			var limited = combination.IsLimited;
			_view.Icon.Enabled = !locked;
			_view.LockedIcon.Enabled = locked;
			_view.CraftedIcon.Enabled = _combination.CraftedCount > 0;
			// Locked or limited combinations start non-interactable; later calls only ever turn
			// Interactable off, never back on.
			_view.CanvasGroup.Interactable = !locked && !limited;

			// events
			_view.Button.Click += Button_Click;

			CreateMaterials();
		}

		/// <summary>
		/// Shows the required level and disables interaction when the requirement exceeds the given
		/// level. For example, required 5 at level 3 shows "5" and blocks clicks, while required 3
		/// at level 5 just hides the group. The else branch leaves Interactable as it was, and
		/// Initialize overwrites Interactable, so call this after Initialize.
		/// </summary>
		public void SetCraftsmanshipLevel(int level)
		{
			if (_combination.CraftsmanshipLevelRequired > level)
			{
				_view.CraftsmanshipLevelLabel.Text = _combination.CraftsmanshipLevelRequired.ToString();
				_view.CraftsmanshipLevelGroup.SetActive(true);
				_view.CanvasGroup.Interactable = false;
			}
			else
			{
				_view.CraftsmanshipLevelGroup.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			// Hides the tooltip so one opened by hovering a material does not outlive the button.
			_tooltipPresenter.Hide();

			Click = null;
			SecondaryClick = null;
			Selected = null;
			MouseEnter = null;
			MouseLeave = null;
		}

		private void CreateMaterials()
		{
			// Removing earlier children keeps a repeated Initialize from stacking duplicate
			// material entries.
			_view.MaterialsContainer.transform.DestroyAllChildren();

			var combinationInfoProperty = _combination.GetInfo();

			foreach (var material in combinationInfoProperty.Materials)
			{
				var combinationMaterial = Instantiate(_view.MaterialPrefab);
				combinationMaterial.transform.SetParent(_view.MaterialsContainer.transform, false);
				// Each new material goes before the ones already added, so materials appear in
				// reverse order of the Materials collection.
				combinationMaterial.transform.SetAsFirstSibling();

				combinationMaterial.Initialize(material);

				combinationMaterial.Click += CombinationButtonMaterial_Click;
				combinationMaterial.MouseEnter += CombinationButtonMaterial_MouseEnter;
				combinationMaterial.MouseLeave += CombinationButtonMaterial_MouseLeave;
			}

			// _valid is computed only here, from the available amounts at creation time; children
			// refresh their own display later, but this flag is not recomputed.
			_valid = combinationInfoProperty.Materials.All_NonAlloc(m => m.Available.Value >= m.Required);
		}

		public void OnSelect(BaseEventData eventData)
		{
			Selected?.Invoke(this);
		}

		/// <summary>
		/// Shared entry point for the view button and for clicks on any material child, so both
		/// obey the same gating.
		/// </summary>
		public void Button_Click(object sender)
		{
			if (!_enabled || !_valid || !_view.CanvasGroup.Interactable || _combination.IsLocked || _combination.IsLimited)
				return;

			Click?.Invoke(this);
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			// Only the right button raises SecondaryClick here; primary clicks arrive through
			// _view.Button.Click.
			if (eventData.button == PointerEventData.InputButton.Right)
				SecondaryClick?.Invoke(this);
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			MouseEnter?.Invoke(this, eventData);
		}

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			MouseLeave?.Invoke(this, eventData);
		}

		/// <summary>
		/// A click on a material counts as a click on the whole combination button.
		/// </summary>
		private void CombinationButtonMaterial_Click(CombinationMaterialPresenter sender)
		{
			Button_Click(sender);
		}

		private void CombinationButtonMaterial_MouseEnter(CombinationMaterialPresenter sender, PointerEventData eventData)
		{
			_tooltipPresenter.Show(sender.Name, CraftingTooltipType.Material, eventData);
		}

		private void CombinationButtonMaterial_MouseLeave(CombinationMaterialPresenter sender, PointerEventData eventData)
		{
			_tooltipPresenter.Hide(CraftingTooltipType.Material);
		}
	}
}
