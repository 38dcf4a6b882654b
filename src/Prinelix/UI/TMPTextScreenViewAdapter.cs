/*
 * Drives a text screen made of four optional sections: header, subheader, body text and tooltip.
 * Each section is a label inside its own group object. A setter writes its label, then shows that
 * section's group only when the label now holds non-empty text, so empty sections collapse. Show
 * works out all four group states again from the current label texts, activates the root object
 * and then runs the base show sequence. Hide only deactivates the root.
 */
using TMPro;
using UnityEngine;

namespace Prinelix.UI
{
    public class TMPTextScreenViewAdapter : TextScreenViewAdapterBase
    {
        #region Inspector

        /// <summary>
        /// Root object switched by Show and Hide. The section groups below it keep their own active
        /// state separately.
        /// </summary>
        [SerializeField] private GameObject _textScreenGameObject      = null;
        [SerializeField] private GameObject _headerGroup               = null;
        [SerializeField] private GameObject _subheaderGroup            = null;
        [SerializeField] private GameObject _textGroup                 = null;
        [SerializeField] private GameObject _tooltipGroup              = null;

        [SerializeField] private TMPLabelViewAdapter _headerLabel      = null;
        [SerializeField] private TMPLabelViewAdapter _subheaderLabel   = null;
        [SerializeField] private TMPLabelViewAdapter _textLabel        = null;
        [SerializeField] private TMPLabelViewAdapter _tooltipLabel     = null;

        #endregion Inspector

        #region TextScreenViewBase

        public override void SetHeaderText(string text)
        {
            _headerLabel.Text   = text;
            // Visibility follows what the label now holds, not the argument itself, so both null
            // and empty text hide the group.
            _headerGroup.SetActive(!string.IsNullOrEmpty(_headerLabel.Text));
        }

        public override void SetSubheaderText(string text)
        {
            _subheaderLabel.Text   = text;
            _subheaderGroup.SetActive(!string.IsNullOrEmpty(_subheaderLabel.Text));
        }

        public override void SetText(string text)
        {
            _textLabel.Text   = text;
            _textGroup.SetActive(!string.IsNullOrEmpty(_textLabel.Text));
        }

        public override void SetTooltipText(string text)
        {           
            _tooltipLabel.Text     = text;            
            _tooltipGroup.SetActive(!string.IsNullOrEmpty(_tooltipLabel.Text));
        }

        #endregion TextScreenViewBase

        #region ViewBase

        public override void Show()
        {         
            // Worked out again here so the groups match any text that was set while the screen was
            // hidden.
            _headerGroup.SetActive(!string.IsNullOrEmpty(_headerLabel.Text));
            _subheaderGroup.SetActive(!string.IsNullOrEmpty(_subheaderLabel.Text));
            _textGroup.SetActive(!string.IsNullOrEmpty(_textLabel.Text));
            _tooltipGroup.SetActive(!string.IsNullOrEmpty(_tooltipLabel.Text));

            if (!_textScreenGameObject.activeSelf)
            {
                _textScreenGameObject.SetActive(true);
            }

            base.Show();
        }

        public override void Hide()
        {
            if (_textScreenGameObject.activeSelf)
            {
                _textScreenGameObject.SetActive(false);
            }

            base.Hide();
        }

        #endregion ViewBase
    }
}
