// The map editor's main component: the objects that can be placed, the container of placed objects, the boundary and the preview screenshots.
using System.Collections.Generic;
using LE_LevelEditor.Core;
using LE_LevelEditor.Logic;
using LE_LevelEditor.UI;
using Prinelix;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LE_LevelEditor
{
    /// <summary>
    /// Holds the editor's state. MapObjectReferences are the prefabs a map may contain (matched by
    /// Id when a map loads); placed objects live under ObjectDumpContainer; MapScreenshots keeps up
    /// to eight preview pictures. The level logic runs every frame while the editor is open.
    /// </summary>
    public class LE_LevelEditorMain : Singleton<LE_LevelEditorMain>
    {
        [SerializeField]
        private List<LE_Object> _mapObjectReferences = new List<LE_Object>();

        [SerializeField]
        private Transform _objectDumpContainer;

        [SerializeField]
        private GameObject _boundary;

        [SerializeField]
        private LE_GUI3dTerrain _gui3dTerrain;

        [SerializeField]
        private LE_GUI3dObject _gui3dObject;

        [SerializeField]
        private bool _isObliqueFocusCentering = true;

        private readonly List<Texture2D> _mapScreenshots = new List<Texture2D>();
        private LE_LogicBase _logic;

        public IList<LE_Object> MapObjectReferences => _mapObjectReferences;

        public Transform ObjectDumpContainer
        {
            get
            {
                if (!_objectDumpContainer)
                {
                    _objectDumpContainer = new GameObject("ObjectDumpContainer").transform;
                    _objectDumpContainer.SetParent(transform, false);
                }
                return _objectDumpContainer;
            }
        }

        public GameObject Boundary
        {
            get
            {
                if (!_boundary)
                {
                    _boundary = new GameObject("Boundary");
                    _boundary.transform.SetParent(transform, false);
                }
                return _boundary;
            }
        }

        public List<Texture2D> MapScreenshots => _mapScreenshots;

        private void Start()
        {
            _logic = new LE_LogicLevel(_gui3dTerrain, _gui3dObject, _isObliqueFocusCentering);
        }

        private void Update()
        {
            _logic?.Update();
        }

        private void OnDestroy()
        {
            _logic?.Destroy();
            _logic = null;
        }

        /// <summary>
        /// Empties the map: every placed object is removed and the screenshots are dropped, so a
        /// map can be loaded into a clean editor.
        /// </summary>
        public void InitializeObjects()
        {
            Transform container = ObjectDumpContainer;
            for (int i = container.childCount - 1; i >= 0; i--)
            {
                Destroy(container.GetChild(i).gameObject);
            }
            _mapScreenshots.Clear();
        }

        /// <summary>
        /// True while the pointer is over the editor's interface, where clicks belong to the UI.
        /// </summary>
        public bool IsMouseOverGUI()
        {
            EventSystem eventSystem = EventSystem.current;
            return eventSystem != null && eventSystem.IsPointerOverGameObject();
        }
    }
}
