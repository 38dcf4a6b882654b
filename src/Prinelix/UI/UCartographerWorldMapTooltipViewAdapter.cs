/*
 * Shows the hover tooltip for a world map entry in the cartographer. It exposes its labels and
 * canvas group through ICartographerWorldMapTooltipViewAdapter, and in Awake it hands itself to
 * the scene's CartographerWorldMapTooltipPresenter, which then drives it. It also converts screen
 * coordinates into canvas placement and colours the source and status labels by enum value. The
 * text shown on those labels comes from each value's DescriptionAttribute.
 */
using UnityEngine;

using Prinelix.Terrain;

namespace Prinelix.UI
{
    public class UCartographerWorldMapTooltipViewAdapter : ViewAdapterBase, ICartographerWorldMapTooltipViewAdapter
    {
        #region ICartographerWorldMapTooltipView

        /// <summary>
        /// Explicit interface implementations forward gameObject and transform to the members
        /// inherited from Component.
        /// </summary>
        GameObject                      ICartographerWorldMapTooltipViewAdapter.gameObject { get { return base.gameObject; } }
        Transform                       IViewAdapter.transform { get { return base.transform; } }


        public GameObject                   TooltipGameObject           { get { return _tooltipGameObject; } }
        public ICanvasGroupViewAdapter      CanvasGroup                 { get { return _canvasGroup; } }
        public ILabelViewAdapter            NameLabel                   { get { return _nameLabel; } }
        public ILabelViewAdapter            AuthorLabel                 { get { return _authorLabel; } }
        public ILabelViewAdapter            DescriptionLabel            { get { return _descriptionLabel; } }
        public ILabelViewAdapter            VersionNumberLabel          { get { return _versionNumberLabel; } }
        public ILabelViewAdapter            StatusLabel                 { get { return _statusLabel; } }

        #endregion ICartographerWorldMapTooltipView        
        
        #region Inspector

        [SerializeField] private GameObject                 _tooltipGameObject  = null;
        [SerializeField] private UCanvasGroupViewAdapter    _canvasGroup        = null;
        [SerializeField] private TMPLabelViewAdapter        _nameLabel          = null;
        [SerializeField] private TMPLabelViewAdapter        _authorLabel        = null;
        [SerializeField] private TMPLabelViewAdapter        _descriptionLabel   = null;
        [SerializeField] private TMPLabelViewAdapter        _versionNumberLabel = null;
        [SerializeField] private TMPLabelViewAdapter        _statusLabel        = null;
        /// <summary>
        /// Has no public property and is written only through SetSource.
        /// </summary>
        [SerializeField] private TMPLabelViewAdapter        _sourceLabel        = null;

        #endregion Inspector

        #region Unity

        private void Awake()
        {           
            // Requires an active presenter in the loaded scene when this object awakes, since the
            // result of the lookup is used straight away.
            FindObjectOfType<CartographerWorldMapTooltipPresenter>().Initialize(this);
        }

        #endregion Unity

        #region ViewBase        

        public override void Show()
        {            
            // The base show sequence runs only when the tooltip actually changes from hidden to
            // shown, so repeated calls while visible do nothing.
            if (!_tooltipGameObject.activeSelf)
            {
                _tooltipGameObject.SetActive(true);
                base.Show();
            }
        }       

        public override void Hide()
        {            
            // In the same way, base.Hide runs only on a real change from visible to hidden.
            if (_tooltipGameObject.activeSelf)
            {
                _tooltipGameObject.SetActive(false);
                base.Hide();
            }
        }

        public void SetPosition(Vector2 screenPosition)
        {
            // Requires the direct parent to be a RectTransform, or the cast throws.
            RectTransform parentCanvas = (RectTransform)transform.parent;            
            
            // These ratios of canvas size to screen size convert pixels into canvas units. For
            // example, a canvas 1920 wide on a 960-pixel-wide screen gives 2, so screen x 100
            // becomes anchored x 200.
            float normalisedX = parentCanvas.sizeDelta.x / Screen.width;
            float normalisedY = parentCanvas.sizeDelta.y / Screen.height;

            Vector2 anchorPosition = new Vector2(screenPosition.x * normalisedX, screenPosition.y * normalisedY);
            ((RectTransform)transform).anchoredPosition = anchorPosition;
        }

        public void SetSource(MapEditorData.EMapSource source)
        {
            Color statusColor;

            switch (source)
            {
                // Every source other than Community, including any unlisted value, gets the bright
                // text colour.
                default:
                    statusColor = Utilities.UGUI.UGUIColor.TEXT_BRIGHT;
                    break;
                case MapEditorData.EMapSource.Community:
                    statusColor = Utilities.UGUI.UGUIColor.TEXT_CYAN;
                    break;
            }

            // The label shows the text of the DescriptionAttribute on the enum value, read through
            // the reflection helper.
            _sourceLabel.Text  = Utilities.Reflection.Reflection.GetAttribute<DescriptionAttribute>(source).Text;
            _sourceLabel.Color = statusColor;
        }

        public void SetState(MapEditorData.EMapState state)
        {
            Color statusColor;

            switch (state)
            {
                case MapEditorData.EMapState.Older:
                    statusColor = Utilities.UGUI.UGUIColor.TEXT_YELLOW;
                    break;
                case MapEditorData.EMapState.Unavailable:
                    statusColor = Utilities.UGUI.UGUIColor.TEXT_RED;
                    break;
                // Any state other than Older or Unavailable is shown in green.
                default:
                    statusColor = Utilities.UGUI.UGUIColor.TEXT_GREEN;
                    break;
            }            

            _statusLabel.Text  = Utilities.Reflection.Reflection.GetAttribute<DescriptionAttribute>(state).Text;
            _statusLabel.Color = statusColor;
        }

        #endregion ViewBase
    }
}
