/*
 * Contract for a hotkey view: build its elements from hotkey data and react to an assignment being
 * created, removed or failing.
 */
using System.Collections.Generic;

namespace Prinelix.UI
{
    public abstract class HotkeyView : ViewAdapterBase
    {
        public abstract void OnAssignmentCreated();
        public abstract void OnAssignmentRemoved();
        public abstract void OnAssignmentFailed();
        public abstract void Initialize(IEnumerable<HotkeyData> hotkeys);
    }
}
