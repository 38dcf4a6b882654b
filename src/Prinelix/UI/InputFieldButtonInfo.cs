/*
 * Data bag pairing a Rewired controller map with action details; ActionElementMapId starts at -1.
 */
using Rewired;

namespace Prinelix.UI {
    public class InputFieldButtonInfo {
        public ControllerMap ControllerMap;
        public int ActionId;
        public int ActionElementMapId = -1;
        public AxisRange ActionRange;
        public bool AllowOnlyAxesMapping;
    }
}
