/*
 * List entry whose button raises Click with the element's assigned Prefab when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Developer.UI
{
    public class UPrefabListElement : MonoBehaviour
    {
        public Text Text;
        public Button Button;
        public GameObject Prefab;

        public event GameObjectEventHandler Click;

        protected virtual void OnClick(GameObject go)
        {
            if (Click != null)
            {
                Click(go);
            }
        }

        #region Monobehaviours
        private void Awake()
        {
            // Clearing listeners before adding one keeps a single handler, so Click fires once per
            // press.
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(this.OnClick);
        }

        private void OnDestroy()
        {
            // Dropping subscribers and button listeners releases the references held by the event
            // and the button.
            Click = null;
            Button.onClick.RemoveAllListeners();
            Button.onClick = null;
        }
        #endregion
        
        private void OnClick()
        {
            OnClick(this.Prefab);
        }
    }
}
