/*
 * Before the first scene loads, records in FIX_DECIMAL_SEPARATORS whether the system culture uses
 * a comma as its decimal separator. It then forces the invariant culture on the current thread and
 * as the default for new threads, so numbers format and parse with a period whatever the player's
 * locale.
 */
using UnityEngine;
using System.Threading;
using System.Globalization;

namespace Prinelix
{
    public static class FixCultureRuntime
    {
        public static bool FIX_DECIMAL_SEPARATORS = false;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void FixCulture()
        {
            var oldCulture = (Thread.CurrentThread.CurrentCulture).ToString();

            // This check runs before the culture is replaced, because afterwards CurrentCulture
            // would always report the invariant period.
            var haveComma = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(",");

            if (haveComma)
            {
                FIX_DECIMAL_SEPARATORS = true;
                Debug.Log("CULTURE: System culture uses comma instead of decimal point...");
            }

            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            Debug.Log("CULTURE: Changed culture from [" + oldCulture + "] to CultureInfo.InvariantCulture.");
        }
    }
}
