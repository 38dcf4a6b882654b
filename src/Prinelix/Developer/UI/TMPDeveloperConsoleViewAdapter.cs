/*
 * TextMeshPro-based view for the developer console that exposes its output label, scrollbar and
 * input field through the view interface, and shows or hides the console by toggling one canvas
 * object. On Awake it finds the scene's DeveloperConsolePresenter and hands itself to Initialize,
 * so the presenter must already be in the scene when this object wakes. The presenter then drives
 * Show and Hide and writes to the exposed adapters.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Developer.UI
{
    public class TMPDeveloperConsoleViewAdapter : ViewAdapterBase, IDeveloperConsoleViewAdapter
    {
        [SerializeField]
        private GameObject _consoleCanvasGameObject;
        #region IDeveloperConsoleViewAdapter Implementation
        [SerializeField]
        private TMPLabelViewAdapter _outputLabel;
        
        public ILabelViewAdapter OutputLabel
        {
            get
            {
                return _outputLabel;
            }
        }
        
        [SerializeField]
        private UScrollbarViewAdapter _scrollbar;
        
        public IScrollbarViewAdapter Scrollbar
        {
            get
            {
                return _scrollbar;
            }
        }
        
        [SerializeField]
        private TMPInputFieldViewAdapter _inputField;
        
        public IInputFieldViewAdapter InputField
        {
            get
            {
                return _inputField;
            }
        }
        #endregion
        
        #region Monobehaviours
        private void Awake()
        {
            //Find the presenter in the scene, and initialize this as its view.
            FindObjectOfType<DeveloperConsolePresenter>().Initialize(this);
        }
        #endregion
        
        #region ViewAdapterBase Overrides
        public override void Show()
        {
            // The base Show and Hide run only when the canvas actually changes state, so repeated
            // calls do not repeat the base behaviour.
            if(!_consoleCanvasGameObject.activeSelf)
            {
                _consoleCanvasGameObject.SetActive(true);
                base.Show();
            }
        }
            
        public override void Hide()
        {
            if(_consoleCanvasGameObject.activeSelf)
            {
                _consoleCanvasGameObject.SetActive(false);
                base.Hide();
            }
        }
        #endregion
    }
}
