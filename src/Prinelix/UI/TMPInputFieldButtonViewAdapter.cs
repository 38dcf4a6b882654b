/*
 * Input field button adapter whose label is a TMPLabelViewAdapter.
 */
namespace Prinelix.UI {
    public class TMPInputFieldButtonViewAdapter : InputFieldButtonBase<TMPLabelViewAdapter> { }
}
