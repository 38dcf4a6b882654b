/*
 * Lets code that has no MonoBehaviour of its own start Unity coroutines by running them on one
 * hidden host object. The host is created on first use and rebuilt if destroyed, but not while the
 * game is quitting, when Instance can return null.
 */
using System.Collections;
using UnityEngine;

namespace Prinelix
{
    public class CoroutineHelper : MonoBehaviour
    {
        private static CoroutineHelper _Instance;

        protected static CoroutineHelper Instance
        {
            get
            {
                if (_Instance == null && !Game.IsQuitting)
                {
                    _Instance = new GameObject("~CoroutineHelper").AddComponent<CoroutineHelper>();
                    _Instance.transform.position = Vector3.zero;
                    _Instance.transform.rotation = Quaternion.identity;
                    _Instance.transform.SetAsFirstSibling();
                }

                return _Instance;
            }
        }

        public static GameObject GameObject
        {
            get
            {
                return Instance.gameObject;
            }
        }

        private void OnDestroy()
        {
            // Clearing the static makes the next access build a fresh host instead of returning a
            // destroyed one.
            _Instance = null;
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            // The cast selects MonoBehaviour's instance StartCoroutine rather than recursing into
            // this static method of the same name.
            return ((MonoBehaviour)Instance).StartCoroutine(routine);
        }
    }
}
