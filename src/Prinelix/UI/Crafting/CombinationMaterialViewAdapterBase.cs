/*
 * Abstract view for one material entry: its icon, required amount and an enough/not-enough state.
 */
using Prinelix.Crafting;

namespace Prinelix.UI.Crafting
{
    public abstract class CombinationMaterialViewAdapterBase : ViewAdapterBase
    {
        public abstract void SetIcon(CraftingType type);
        public abstract void SetRequired(int value);
        public abstract void SetEnough(bool value);
    }
}
