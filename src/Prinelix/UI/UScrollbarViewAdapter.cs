/*
 * Exposes a Scrollbar's value, which Unity keeps within 0 to 1, through the adapter's Value
 * property.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Scrollbar))]
    public class UScrollbarViewAdapter : ScrollbarViewAdapterBase<Scrollbar>
    {
        public override float Value
        {
            get
            {
                return Scrollbar.value;
            }
            set
            {
                Scrollbar.value = value;
            }
        }
    }
}
