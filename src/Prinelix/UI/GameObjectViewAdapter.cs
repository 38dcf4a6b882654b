/*
 * Wraps a serialized GameObject so its active state can be read and set through
 * IGameObjectViewAdapter. The file also has a do-nothing adapter and a placeholder GameObject that
 * is created on first use when no real one exists.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class NullGameObject
    {
        static GameObject _Instance;

        public static GameObject Instance
        {
            get 
            {
                // Unity's == also treats a destroyed GameObject as null, so the placeholder is
                // rebuilt at the scene root origin after it has been destroyed.
                if (_Instance == null)
                {
                    _Instance = new GameObject("~NullGameObject");
                    _Instance.transform.SetAsFirstSibling();
                    _Instance.transform.position = Vector3.zero;
                    _Instance.transform.rotation = Quaternion.identity;
                }

                // This logs on every access, not only when the object is created.
                Debug.LogError("NullGameObject:: ");

                return _Instance; 
            }
        }
    }

    public class NullGameObjectViewAdapter : NullObject<NullGameObjectViewAdapter>, IGameObjectViewAdapter
    {
        public bool Active
        {
            get;
            set;
        }
    }

    [System.Serializable]
    public class GameObjectViewAdapter : IGameObjectViewAdapter
    {
        [SerializeField]
        GameObject _gameObject;

        public Transform Transform
        {
            get { return _gameObject.transform; }
        }

        public bool Active
        {
            get
            {
                // Reads false when no GameObject is assigned, and the setter does nothing in that
                // case; Transform has no such check, so it needs a GameObject assigned.
                return _gameObject != null && _gameObject.activeSelf;
            }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.SetActive(value);
                }
            }
        }
    }
}
