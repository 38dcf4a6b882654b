/*
 * Binds the cartographer menu's scene objects to the abstract menu contract. The overridden
 * properties hand out the inspector-assigned fields as interface types, so the shared menu logic
 * can work without knowing the concrete widget classes. Show and Hide switch the panel object
 * around the base sequences. SetInput connects the menu's selectable controls to a Rewired player.
 * CreateMapListElement builds list rows from a prefab on demand.
 */
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Rewired;

using Prinelix.UI.MapEditor;
using Prinelix.Utilities;

namespace Prinelix.UI
{
	using Player = global::Rewired.Player;
	[SuppressMessage("ReSharper", "InconsistentNaming")]
    public class UCartographerMenuViewAdapter : CartographerMenuViewAdapterBase
    {
        #region CartographerMenuViewAdapterBase

        /// <summary>
        /// Each property just returns its serialized field, so a field left unassigned in the
        /// inspector comes back as null.
        /// </summary>
        public override ICanvasGroupViewAdapter    CanvasGroup             { get { return _canvasGroup; } }
        public override IMapHandle                 MapHandle               { get { return _mapHandle; } }
        public override UWorldMapSlot              MapSlotPrefab           { get { return _mapSlotPrefab; } }
        public override GameObject                 MapSlotsContainer       { get { return _mapSlotsContainer; } }
        public override GameObject                 LocalMapListContainer   { get { return _localMapListContainer; } }
        public override GameObject                 RemoteMapListContainer  { get { return _remoteMapListContainer; } }
        public override IInputFieldViewAdapter     SearchInputField        { get { return _searchInputField; } }
        public override ILabelViewAdapter          RetrievingLabel         { get { return _retrievingLabel; } }
        public override ILabelViewAdapter          NoMapsLabel             { get { return _noMapsLabel; } }
        public override IButtonViewAdapter         LocalMapsButton         { get { return _localMapsButton; } }
        public override IButtonViewAdapter         RemoteMapsButton        { get { return _remoteMapsButton; } }
        public override ILabelButtonViewAdapter    RandomizeButton         { get { return _randomizeButton; } }
        public override ILabelButtonViewAdapter    ApplyButton             { get { return _applyButton; } }
        public override ILabelButtonViewAdapter    CreateIslandButton      { get { return _createIslandButton; } }
        public override ILabelButtonViewAdapter    CancelButton            { get { return _cancelButton; } }
        public override ILabelViewAdapter          WorldSeedLabel          { get { return _worldSeedLabel; } }
        public override ILabelViewAdapter          InfoLabel               { get { return _infoLabel; } }

        public override void SetInput(Player input)
        {
            base.SetInput(input);

            // Input is read only after the base call, so this check sees what the base stored.
            // When it is null, the controls are left as they were.
            if (Input == null)
                return;

            // Gathers the Selectable components beneath this menu so the Rewired utility can apply
            // the current player to all of them at once.
            var sels = transform.GetInterfacesInChildren<Selectable>(true);
            RewiredUtilities.SetUserInterfaceFromInput(sels, Input);
        }      

        /// <summary> Shows the menu by enabling the cartographer's panel and executes the internal Show sequence. </summary>
        public override void Show()
        {
            // The panel is activated before base.Show, so the base sequence runs on an active
            // hierarchy. The activeSelf check skips a needless toggle.
            if (!_cartographerPanelGameObject.activeSelf)
            {
                _cartographerPanelGameObject.SetActive(true);
            }

            base.Show();
        }

        /// <summary> Hides the menu by disabling the cartographer's panel and executes the internal Hide sequence. </summary>
        public override void Hide()
        {            
            // Reverse order of Show: the panel is deactivated first, then the base hide sequence
            // runs.
            if (_cartographerPanelGameObject.activeSelf)
            {
                _cartographerPanelGameObject.SetActive(false);
            }

            base.Hide();
        }

        public override IMapListElement CreateMapListElement(Transform container)
        {
            // Each call instantiates a fresh copy of the prefab. Nothing here tracks or reuses the
            // instances.
            UMapListElement element = Instantiate(_mapListElementPrefab);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // container instead of preserving its world pose.
            element.transform.SetParent(container, false);
            return element;
        }               

        public override IButtonViewAdapter GetFirstButton()
        {
            // The initial focus target is always the cancel button, whatever the lists contain.
            return _cancelButton;
        }

        #endregion CartographerMenuViewAdapterBase

        #region Inspector

        /// <summary>
        /// Root panel switched by Show and Hide. It is not exposed through the base contract.
        /// </summary>
        [SerializeField] private GameObject                 _cartographerPanelGameObject    = null;

        [SerializeField] private UCanvasGroupViewAdapter    _canvasGroup                    = null;
        [SerializeField] private UMapHandle                 _mapHandle                      = null;
        [SerializeField] private UWorldMapSlot              _mapSlotPrefab                  = null;
        [SerializeField] private GameObject                 _mapSlotsContainer              = null;
        [SerializeField] private UMapListElement            _mapListElementPrefab           = null;

        /// <summary>
        /// FormerlySerializedAs lets Unity load a value saved under the name
        /// _regularMapListContainer into this field, so data serialized under that name is kept.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_regularMapListContainer")] 
        private GameObject                  _localMapListContainer  = null;

        [SerializeField] private GameObject                 _remoteMapListContainer         = null;

        [SerializeField] private TMPInputFieldViewAdapter   _searchInputField               = null;
        [SerializeField] private TMPLabelViewAdapter        _retrievingLabel                = null;
        [SerializeField] private TMPLabelViewAdapter        _noMapsLabel                    = null;

        [SerializeField] private GameObject                 _mapsSourceGroup                = null;
        [SerializeField] private UButtonViewAdapter         _localMapsButton                = null;
        [SerializeField] private UButtonViewAdapter         _remoteMapsButton               = null;

        [SerializeField] private ULabelButtonViewAdapter    _randomizeButton                = null;
        [SerializeField] private ULabelButtonViewAdapter    _applyButton                    = null;
        [SerializeField] private ULabelButtonViewAdapter    _createIslandButton             = null;
        [SerializeField] private ULabelButtonViewAdapter    _cancelButton                   = null;   
        [SerializeField] private TMPLabelViewAdapter        _worldSeedLabel                 = null;
        [SerializeField] private TMPLabelViewAdapter        _infoLabel                      = null;

        #endregion Inspector        
    }
}
