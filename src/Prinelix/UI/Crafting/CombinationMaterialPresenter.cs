/*
 * Shows one material requirement of a combination: its icon, required count and whether the
 * available amount covers it. The MaterialInfo overload subscribes to the info's Available
 * property so later changes refresh the enough state. It then delegates to the value overload,
 * which builds a CraftingType for the name and icon. Pointer enter, exit and click are re-raised
 * as events carrying this presenter.
 */
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.Crafting
{
	public class CombinationMaterialPresenter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
	{
		[SerializeField]
		private CombinationMaterialViewAdapterBase _view;

		private string _name;
		public string Name => _name;

		private int _available;
		private int _required;

		private MaterialInfo _materialInfo;

		public event System.Action<CombinationMaterialPresenter> Click;
		public event System.Action<CombinationMaterialPresenter, PointerEventData> MouseEnter;
		public event System.Action<CombinationMaterialPresenter, PointerEventData> MouseLeave;

		/// <summary>
		/// Equal counts are enough: available 3 with required 3 gives true, available 2 gives
		/// false.
		/// </summary>
		public bool Enough => _available >= _required;

		public void Initialize(AttributeType attributeType, InteractiveType interactiveType, int available, int required)
		{
			var type = new CraftingType(attributeType, interactiveType);

			SetName(type);
			_available = available;
			_required = required;

			_view.SetRequired(_required);
			_view.SetEnough(Enough);
			_view.SetIcon(type);
		}

		public void Initialize(MaterialInfo materialInfo)
		{
			_materialInfo = materialInfo;
			// The subscription is removed in OnDestroy; without that, the MaterialInfo would keep
			// calling into a destroyed presenter.
			_materialInfo.Available.ValueChanged += MaterialInfoAvailableProperty_ValueChanged;

			Initialize(_materialInfo.Type.AttributeType, _materialInfo.Type.InteractiveType, _materialInfo.Available.Value, _materialInfo.Required);
		}

		private void SetName(CraftingType type)
		{
			_name = type.ToString();
		}

		private void OnDestroy()
		{
			if (_materialInfo?.Available != null)
				_materialInfo.Available.ValueChanged -= MaterialInfoAvailableProperty_ValueChanged;

			Click = null;
			MouseEnter = null;
			MouseLeave = null;
		}

		/// <summary>
		/// Only the available count changes after initialization; required count, name and icon
		/// stay as first set.
		/// </summary>
		private void UpdateQuantity(int available)
		{
			_available = available;

			_view.SetEnough(Enough);
		}

		private void MaterialInfoAvailableProperty_ValueChanged(int value)
		{
			UpdateQuantity(value);
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			MouseEnter?.Invoke(this, eventData);
		}

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			MouseLeave?.Invoke(this, eventData);
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			Click?.Invoke(this);
		}
	}
}
