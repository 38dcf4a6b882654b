/*
 * Wraps a pickupable as radial-menu model data. Every getter returns a neutral value when the
 * wrapped object is null: empty text, or 1 for health.
 */
using Prinelix.Utilities.Reflection;
using static Options;

namespace Prinelix.UI
{
	public abstract class Data<TData> : IRadialMenuModel
	{
		public TData Value;

		public abstract string GetDisplayName();
		public abstract string GetDescription();
	}

	public class InventoryData : Data<IPickupable>
	{
		public InventoryData(IPickupable data)
		{
			Value = data;
		}

		public override string GetDisplayName()
		{
			if (Value == null)
				return string.Empty;
			return Value.GetDisplayName();
		}

		public override string GetDescription()
		{
			if (Value == null)
				return string.Empty;
			return Value.GetDescription();
		}

		public virtual string GetClassification()
		{
			if (Value == null)
				return string.Empty;
			InteractiveObjectClassification classification = Value.GetClassification();
			// An Undefined classification shows nothing; any other value shows the Text of its
			// Description attribute.
			return classification == InteractiveObjectClassification.Undefined ? string.Empty : classification.GetAttribute<DescriptionAttribute>().Text;
		}

		public string GetHealth()
		{
			if (Value == null)
				return string.Empty;
			return Value.GetHealthTerm();
		}

		public float GetHealthNormalized()
		{
			if (Value == null)
				return 1f;
			// Returns GetHealthUnits unchanged; GetHealthValue scales this result.
			return Value.GetHealthUnits();
		}

		public float GetHealthValue()
		{
			if (Value == null)
				return 1f;
			// Multiplies the normalized health by the range; for example, 0.5 × 200 gives 100.
			return GetHealthNormalized() * Value.GetHealthRange();
		}
	}
}
