/*
 * Unity UI view for the testing console that exposes its fly-mode and create-prefab buttons, a
 * list element prefab and the container that list entries go into. On Awake it finds the scene's
 * TestingConsole and passes itself to Initialize, so that component must already exist in the
 * scene. Show and Hide activate or deactivate one panel and call the base versions only when the
 * panel's state actually changes.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Developer.UI
{
    public class UTestingConsoleViewAdapter : ViewAdapterBase, ITestingConsoleViewAdapter
    {
        #region ITestingConsoleViewAdapter Implementation

        [SerializeField]
        private GameObject _testingConsolePanel;

        [SerializeField]
        private ULabelButtonViewAdapter _flyModeButton;

        public ILabelButtonViewAdapter FlyModeButton
        {
            get
            {
                return _flyModeButton;
            }
        }

        [SerializeField]
        private ULabelButtonViewAdapter _createPrefabButton;

        public ILabelButtonViewAdapter CreatePrefabButton
        {
            get
            {
                return _createPrefabButton;
            }
        }

        [SerializeField]
        private UPrefabListElement _prefabListElementPrefab;

        /// <summary>
        /// The element prefab and the container are exposed as concrete types, while the buttons
        /// are exposed through interfaces.
        /// </summary>
        public UPrefabListElement PrefabListElementPrefab
        {
            get
            {
                return _prefabListElementPrefab;
            }
        }

        [SerializeField]
        private GameObject _prefabListContainer;

        public GameObject PrefabListContainer
        {
            get
            {
                return _prefabListContainer;
            }
        }

        #endregion

        #region Monobehaviours
        private void Awake()
        {
            //Find the presenter in the scene, and initialize this as its view.
            FindObjectOfType<TestingConsole>().Initialize(this);
        }
        #endregion

        #region ViewAdapterBase Overrides
        public override void Show()
        {
            if (!_testingConsolePanel.activeSelf)
            {
                _testingConsolePanel.SetActive(true);
                base.Show();
            }
        }

        public override void Hide()
        {
            if (_testingConsolePanel.activeSelf)
            {
                _testingConsolePanel.SetActive(false);
                base.Hide();
            }
        }
        #endregion

    }
}
