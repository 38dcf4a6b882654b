/*
 * Each CheckInput call works out which interactive object the player is looking at, and raises
 * LeaveObject and then EnterObject when that target changes. Selecter and User react to those
 * events and read CurrentObject. A thin Raycast along the camera ray is tried first. If it misses
 * or the filter rejects it, the nearest accepted hit from a sphere cast of radius 0.15, capped at
 * two hits, is used instead. The hit collider, its rigidbody or a RagdollChild supplies the IBase
 * target. SetPlayer must run before CheckInput, which dereferences the player.
 */
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// For raycasting for use with the Prinelix.
    /// </summary>
    public class Raycaster : MonoBehaviour, IGameInputHandler, INeedPlayerComponent
    {
        public const float RAYCASTING_DISTANCE = 3f;

        [SerializeField]
        private LayerMask _raycastingMask;

        public LayerMask RaycastingMask
        {
            get { return _raycastingMask; }
        }

        private IBase _currentObject;

        public IBase CurrentObject
        {
            get
            {
                // Reading this property has a side effect. If the target still exists but its
                // GameObject is inactive, it is deselected, which raises LeaveObject, and null is
                // returned.
                if (!BravaNia.IsNullOrDestroyed(_currentObject) && !_currentObject.gameObject.activeSelf)
                {
                    DeselectCurrentObject();
                }
                return _currentObject;
            }
        }

        /// <summary>
        /// Sets the target without raising EnterObject or LeaveObject. User calls it to replay the
        /// owner's target on other peers.
        /// </summary>
        public void SetCurrentObject(IBase currentObject)
        {
            _currentObject = currentObject;
        }

        private PrinelixRay _ray;
        public PrinelixRay Ray
        {
            get { return _ray; }
        }

        private RaycastHit _lastHitInfo;
        public RaycastHit LastHitInfo
        {
            get { return _lastHitInfo; }
        }

        private IPlayer _player;
        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        /// <summary>
        /// The last object LeaveObject was raised for; OnLeaveObject uses it to suppress repeated
        /// leave events.
        /// </summary>
        private IBase _left;

        public event RaycasterEventHandler EnterObject;
        protected virtual void OnEnterObject(IBase obj)
        {
            EnterObject?.Invoke(obj);
        }

        public event RaycasterEventHandler LeaveObject;
        protected virtual void OnLeaveObject(IBase obj)
        {
            // Consecutive leaves for the same object, null included, raise the event only once.
            // For example, deselecting A fires with A, the next empty deselect fires with null,
            // and further empty deselects fire nothing until some other object is left.
            if (_left != obj) { LeaveObject?.Invoke(obj); _left = obj; }
        }

        public void Initialize(IGameInputController controller)
        {

        }

        public void SetPlayer(IPlayer player)
        {
            _player = player; 
        }

        public void SetFilter(IRaycastFilter filter)
        {
            // A null filter falls back to the shared accept-all filter, so Validate can always be
            // called without a null check.
            _filter = filter ?? NullRaycastFilter.Instance;
        }

        private void OnDestroy()
        {
            EnterObject = null;
            LeaveObject = null;
        }

        /// <summary>
        /// A capacity of two limits SphereCastNonAlloc to two hits per cast.
        /// </summary>
        private RaycastHit[] _hitBuffer = new RaycastHit[2];
        private IRaycastFilter _filter = NullRaycastFilter.Instance;

        public void CheckInput()
        {
            // A knocked-out player loses the target, and no cast runs.
            if (_player.Statistics.KnockedOut)
            {
                DeselectCurrentObject();
                return;
            }

            _ray = _player.PlayerCamera.GetRay(RAYCASTING_DISTANCE);
            _hitBuffer[0] = default(RaycastHit);
            _hitBuffer[1] = default(RaycastHit);

            RaycastHit hit;
            int hits = Physics.SphereCastNonAlloc(_ray.OriginPoint, 0.15f, _ray.Direction, _hitBuffer, _ray.Length, (int)_raycastingMask);

            // When the sphere cast finds nothing, the precision raycast is skipped too.
            if (hits == 0)
            {
                DeselectCurrentObject();
                return;
            }

            // GetHits runs only when the precise hit misses or is rejected by the filter.
            if (GetPrecisionHit(out hit) || GetHits(_hitBuffer, hits, out hit, _ray.Length))
            {
                var interactiveObject = hit.collider.GetInterface<IBase>();

                IBase obj = interactiveObject;
                // If the collider has no object, or its object asks for Rigidbody mode, the
                // rigidbody's object is tried next, then a RagdollChild's InteractiveObject. If
                // both the rigidbody's object and the collider's object pass IsValid, the
                // collider's object is kept. If the rigidbody yields neither, obj ends up null and
                // the target is dropped below.
                if (obj.IsNullOrDestroyed() || obj.RaycastMode == RaycastMode.Rigidbody)
                {
                    if (hit.rigidbody != null)
                    {
                        obj = hit.rigidbody.GetInterface<IBase>();
                        if (obj.IsNullOrDestroyed())
                        {
                            var ragdollPart = hit.rigidbody.GetComponent<RagdollChild>();
                            if (ragdollPart != null)
                            {
                                obj = ragdollPart.InteractiveObject;
                            }
                        }

                        if (obj.IsValid() && interactiveObject.IsValid())
                        {
                            obj = interactiveObject;
                        }
                    }
                }

                if (obj.IsNullOrDestroyed())
                {
                    DeselectCurrentObject();
                    return;
                }

                // Targets are compared by GameObject instance ID, so another IBase on the same
                // GameObject counts as the same target and raises no events. _lastHitInfo still
                // updates on every hit.
                if (_currentObject.IsNullOrDestroyed() || _currentObject.gameObject.GetInstanceID() != obj.gameObject.GetInstanceID())
                {
                    OnLeaveObject(_currentObject);
                    _currentObject = obj;
                    OnEnterObject(_currentObject);
                }
                _lastHitInfo = hit;
            }
            else if (!_currentObject.IsNullOrDestroyed())
            {
                DeselectCurrentObject();
            }
        }

        private void DeselectCurrentObject()
        {
            OnLeaveObject(_currentObject);
            _currentObject = null;
        }

        private bool GetPrecisionHit(out RaycastHit hit)
        {
            return Physics.Raycast(_ray.OriginPoint, _ray.Direction, out hit, _ray.Length, (int)_raycastingMask) && _filter.Validate(hit);
        }

        /// <summary>
        /// Keeps the accepted hit with the smallest distance strictly below distance. For example,
        /// accepted hits at 1.2 and 0.8 with a distance of 3 give 0.8, and a hit at exactly 3 is
        /// never chosen.
        /// </summary>
        private bool GetHits(RaycastHit[] hitBuffer, int hitCount, out RaycastHit hit, float distance)
        {
            hit = default(RaycastHit);
            bool hits = false;
            float minDist = distance;
            for (int i = 0; i < hitCount; i++)
            {
                RaycastHit _hit = hitBuffer[i];
                if (_filter.Validate(_hit) && _hit.distance < minDist)
                {
                    hit = _hit;
                    minDist = _hit.distance;
                    hits = true;
                }
            }

            return hits;
        }

        /// <summary>
        /// Unlike DeselectCurrentObject, this raises LeaveObject every time, even for null, and
        /// leaves _left unchanged.
        /// </summary>
        public void Reset()
        {
            LeaveObject?.Invoke(_currentObject);
            _currentObject = null;
        }
    }

    /// <summary>
    /// A filter that accepts every hit. Its single Instance is both the default filter and the
    /// substitute for a null filter.
    /// </summary>
    public class NullRaycastFilter : IRaycastFilter
    {
        public static NullRaycastFilter Instance { get; } = new NullRaycastFilter();

        public bool Validate(RaycastHit hit)
        {
            return true;
        }
    }
}
