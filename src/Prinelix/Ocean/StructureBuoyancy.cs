/*
 * Floats a rigidbody structure by dividing its combined collider bounds into a grid of sample
 * points, reading the wave height at each point through a wave query, and applying upward lift
 * plus damping at every submerged point, then a water-current push. Resize must run before the
 * physics step uses the voxels; Attached calls it. It recomputes the enclosing bounds from the
 * listed raft pieces, the voxel grid, one wave query per voxel and the lift per voxel. Voxels and
 * wave queries are paired by index. The component registers with BuoyancyManager on Start,
 * deferred while a level loads, and unregisters on destroy.
 */
using System.Collections.Generic;
using Ceto;
using Renmelia;
using Renmelia.Gameplay;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix.Ocean
{
    public class StructureBuoyancy : MultiplayerBehaviour, IQueryWaves
    {
        /// <summary>
        /// Water density in kilograms per cubic metre; its ratio to the structure's density sets
        /// how strongly a submerged structure is lifted relative to its weight.
        /// </summary>
        private const float WATER_DENSITY = 1000.0f;

        /// <summary>
        /// Lower values imply a larger volume for the same mass and so more lift; at the default
        /// 500, total lift at a depth ratio of 1 is twice the weight. Zero makes the volume
        /// infinite.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("density")]
        private float _density = 500.0f;
        /// <summary>
        /// The grid has this many cells along X and along Z and a single layer in Y, so 3 gives 9
        /// voxels; it must be at least 1, because the lift is divided by the voxel count.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("slicesPerAxis")]
        private int _slicesPerAxis = 3;
        [SerializeField]
        [FormerlySerializedAs("voxelsLimit")]
        private int _voxelsLimit = 16;
        /// <summary>
        /// Scales the force opposing point velocity; Awake copies it so ResetDampening can restore
        /// it after SetDampening.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("damper")]
        private float _damper = 0.1f;
        

        /// <summary>
        /// The colliders of these pieces are enclosed only when Resize runs, so changes to the list
        /// take effect at the next Resize.
        /// </summary>
        public List<RaftBuoyancy> RaftBuoyancys { get; set; } = new List<RaftBuoyancy>();
        /// <summary>
        /// Voxel centres are stored in local space, so they follow the transform without being
        /// recomputed.
        /// </summary>
        private List<Vector3> _voxels = new List<Vector3>();
        /// <summary>
        /// Holds one query per voxel at the same index; FixedUpdate moves each one to its voxel's
        /// current X and Z.
        /// </summary>
        private List<WaveQuery> _waveQueries = new List<WaveQuery>();
        private bool _wind = true;
        /// <summary>
        /// Keeps OutOfRange from raising another notification until InRange clears the flag.
        /// </summary>
        private bool _outOfRange = false;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Rigidbody _rigidbody;
        /// <summary>
        /// Resize overwrites this collider's centre and size to enclose every raft piece.
        /// </summary>
        [SerializeField]
        private BoxCollider _bouyancyCollider;
        private float _originalDamper;
        /// <summary>
        /// Half the height of the full bounds rather than of a single slice, because the grid has
        /// only one Y layer.
        /// </summary>
        private float _voxelHalfHeight;
        /// <summary>
        /// Lift applied per voxel at a depth ratio of 1, as an upward vector passed straight to
        /// AddForceAtPosition.
        /// </summary>
        private Vector3 _localArchimedesForce;
        /// <summary>
        /// True after a physics step in which at least one voxel was below the wave height; it is
        /// not updated while loading.
        /// </summary>
        private bool _floating;

        /// <summary>
        /// Wave queries are active only while the object is active in the hierarchy.
        /// </summary>
        bool IQueryWaves.Active
            => gameObject != null && gameObject.activeInHierarchy;
        IEnumerable<WaveQuery> IQueryWaves.WaveQueries
            => _waveQueries;

        void IQueryWaves.InRange() => _outOfRange = false;
        /// <summary>
        /// A transition out of range raises one immediate lost-at-sea notification with duration 8,
        /// naming a raft structure; further calls stay silent until InRange runs.
        /// </summary>
        void IQueryWaves.OutOfRange()
        {
            if (_outOfRange) return;
            _outOfRange = true;
            UI.LocalizedNotification new_not = new UI.LocalizedNotification(new UI.Notification());
            new_not.Priority = UI.NotificationPriority.Immediate;
            new_not.Duration = 8;
            new_not.MessageText.SetTerm("ITEM_NTF_LOST_AT_SEA_DESC");
            new_not.MessageText.SetArgs("INTERACTIVE_TYPE_STRUCTURE_RAFT");
            new_not.Raise();
        }

        public Rigidbody Rigidbody { get => _rigidbody; }
        public BoxCollider BuoyancyCollider { get => _bouyancyCollider; }

        #region Unity callbacks
        private void Awake()
        {
            _originalDamper = _damper;
        }

        public override void Attached()
        {
            base.Attached();
            Resize();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The transform is moved to the origin with no rotation so that the world-space bounds of
        /// the pieces line up with the collider's own axes. The body is made kinematic without
        /// gravity during the work, and the original pose is restored afterwards.
        /// </summary>
        public void Resize()
        {
            var position = transform.position;
            var rotation = transform.rotation;

            // Reset to make the bounds like the rotation is 0-0-0
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = true;

            // Zeroing the collider first keeps its old size out of the new bounds; the box starts
            // as a point at the origin, so the pivot is always enclosed, and with no pieces the
            // size stays zero.
            _bouyancyCollider.center = Vector3.zero;
            _bouyancyCollider.size = Vector3.zero;
            var bounds = _bouyancyCollider.bounds;
            for (var i = 0; i < RaftBuoyancys.Count; i++)
            {
                var child = RaftBuoyancys[i];
                var childBounds = child.Collider.bounds;
                bounds.Encapsulate(childBounds);
            }
            _bouyancyCollider.center = bounds.center;
            _bouyancyCollider.size = bounds.size;
            // The bounds are read again so that the voxel slicing and the half height use the
            // resized collider.
            bounds = _bouyancyCollider.bounds;
            _voxelHalfHeight = bounds.size.y / 2;

            _voxels = SliceIntoVoxels();
            CreateWaveQueries();

            // For example, mass 400 and density 500 give volume 0.8 and a lift of 1000 × 9.81 ×
            // 0.8 = 7848, which spread over 9 voxels is about 872 per voxel.
            var volume = _rigidbody.mass / _density;
            var force_factor = WATER_DENSITY * Mathf.Abs(Physics.gravity.y) * volume;
            _localArchimedesForce = new Vector3(0.0f, force_factor, 0.0f) / _voxels.Count;

            transform.rotation = rotation;
            transform.position = position;

            // Deactivating and reactivating the object runs its OnDisable and OnEnable callbacks
            // after the collider change.
            gameObject.SetActive(false);
            gameObject.SetActive(true);

            _rigidbody.useGravity = true;
            // Only the owning peer simulates the body; on other peers it stays kinematic.
            var owner = entity.IsOwner;
            _rigidbody.isKinematic = !owner;
        }

        /// <summary>
        /// Clearing first keeps repeated Resize calls from piling up queries, so the query count
        /// always matches the voxel count.
        /// </summary>
        private void CreateWaveQueries()
        {
            _waveQueries.Clear();

            for (int v = 0; v < _voxels.Count; v++)
            {
                var voxelPos = transform.TransformPoint(_voxels[v]);
                _waveQueries.Add(new WaveQuery(voxelPos.x, voxelPos.z));
            }
        }
        #endregion

        #region Unity callbacks
        void Start()
        {
            // While a level is loading, registration waits in the loader's PhysicalLoading list;
            // if no BuoyancyManager exists, nothing registers.
            if (LevelLoader.IsLoading(gameObject))
                LevelLoader.CurrentLoader.PhysicalLoading.Add(() => BuoyancyManager.Instance?.Add(this));
            else
                BuoyancyManager.Instance?.Add(this);
        }

        private void OnDestroy()
        {
            BuoyancyManager.Instance?.Remove(this);
        }
        #endregion

        #region Public methods
        public void EnableWind(bool enable)
        {
            _wind = enable;
        }

        public void SetDampening(float dampening) => _damper = dampening;
        public void ResetDampening() => _damper = _originalDamper;
        #endregion

        #region Private methods
        /// <summary>
        /// Places each voxel at the centre of its grid cell and at the middle of the bounds'
        /// height. For example, min.x 0, size.x 6 and 3 slices give X at 1, 3 and 5. The transform
        /// sits at the origin during Resize, so the local points equal the world points at that
        /// moment.
        /// </summary>
        private List<Vector3> SliceIntoVoxels()
        {
            var voxels = new List<Vector3>(_slicesPerAxis * _slicesPerAxis);

            var bounds = _bouyancyCollider.bounds;

            for (int x = 0; x < _slicesPerAxis; x++)
            {
                for (int z = 0; z < _slicesPerAxis; z++)
                {
                    var voxel_x = bounds.min.x + (bounds.size.x / _slicesPerAxis) * (0.5f + x);
                    var voxel_z = bounds.min.z + (bounds.size.z / _slicesPerAxis) * (0.5f + z);
                    var voxel_y = bounds.min.y + bounds.size.y * 0.5f;
                    var voxel_local = transform.InverseTransformPoint(new Vector3(voxel_x, voxel_y, voxel_z));
                    voxels.Add(voxel_local);
                }
            }

            return voxels;
        }

        private void FixedUpdate()
        {
            // No forces are applied when physics is stepped manually.
            if (!Physics.autoSimulation) return;

            var voxels_floating = 0;

            for (int v = 0; v < _voxels.Count; v++)
            {
                var voxel_local_pos = _voxels[v];
                var voxel_global_pos = transform.TransformPoint(voxel_local_pos);

                // The paired query is moved to the voxel's current X and Z, and the height read
                // next is whatever result the query currently holds.
                var query = _waveQueries[v];
                query.posX = voxel_global_pos.x;
                query.posZ = voxel_global_pos.z;

                var water_height = query.result.height;
                // A voxel whose bottom (its centre minus the half height) is at or above the water
                // gets no force and does not count as floating.
                if ((voxel_global_pos.y - _voxelHalfHeight) >= water_height)
                {
                    continue;
                }

                // The ratio is 0 with the surface at the voxel's bottom, 0.5 at its centre and 1
                // at its top. For example, half height 0.5 and water 0.75 above the centre give
                // 0.75 / 1 + 0.5 = 1.25.
                var depth_ratio = (water_height - voxel_global_pos.y) / (2.0f * _voxelHalfHeight) + 0.5f;

                //Max depth ratio 7 = sqrt(7) = 2.6f - it's max buoyancy
                //Max depth ratio 10 = sqrt(10) = 3,16f
                //For smaller rafts max ratio might be less, especially with skirts
                if (depth_ratio > 7)
                {
                    // A ratio above 7 becomes 280 / mass: mass 40 gives 7, mass 80 gives 3.5, and
                    // mass 400 gives 0.7.
                    depth_ratio = 7f / (_rigidbody.mass / 40f); //Max depth ratio scaled to mass!
                }
                else if (depth_ratio < 0)
                {
                    depth_ratio = 0f;
                }

                // Damping opposes the point's velocity. Only X and Z are divided by the voxel
                // count, so each voxel applies the full vertical share. For example, mass 400,
                // damper 0.1 and velocity (1, -2, 0) give (-40, 80, 0), and with 9 voxels X
                // becomes about -4.44 while Y stays 80.
                var dampening = -_rigidbody.GetPointVelocity(voxel_global_pos) * _damper * _rigidbody.mass;
                dampening.x /= _voxels.Count;
                dampening.z /= _voxels.Count;

                // Lift grows with the square root of the depth ratio, so a ratio of 1 gives the
                // full per-voxel force and a ratio of 4 gives twice that.
                var buoyancy = dampening + Mathf.Sqrt(depth_ratio) * _localArchimedesForce;

                _rigidbody.AddForceAtPosition(buoyancy, voxel_global_pos);
                voxels_floating++;
            }

            // While loading, forces still apply but the floating flag and the current push are
            // skipped.
            if (LevelLoader.IsLoadingScene() || LevelLoader.IsLoading(gameObject)) return;
            _floating = voxels_floating > 0;
            if (!_floating || !_wind) return;
            // The current is added as a velocity change every physics step regardless of mass, and
            // only while floating with wind enabled.
            _rigidbody.AddForce(Current.GetVelocity(), ForceMode.VelocityChange);
        }

        #endregion
    }
}
