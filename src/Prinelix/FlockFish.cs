/*
 * Drives a fish school as a flock of Boid agents and passes their transforms to the fish renderer
 * for instanced drawing. The boids are created on the first subscription to a cell, or when saved
 * data is loaded, and are scattered again around the object on later subscriptions. Each fixed
 * tick, while the level is not loading and the renderer reports itself visible, UpdateBoids moves
 * every boid and rewrites its matrix in _positions; FlockFishRenderer.SetMatrices keeps that list
 * by reference. Full flocking runs once every SimulationTimestep ticks, and the ticks in between
 * apply only the bounds and repel forces.
 */
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;
using LevelLoader = global::LevelLoader;

namespace Prinelix
{
    public class FlockFish : FishBase, IFixedTick, IPlayerProximityHandler
    {
        [SerializeField] private FlockSettings _flockSettings;
        
        [SerializeField] private List<IAttracterRepeller> _attracters = new List<IAttracterRepeller>();
        [SerializeField] private List<IAttracterRepeller> _repellers = new List<IAttracterRepeller>();
        
        private BoidFlock _flock;

        private int ticks;
        
        /// <summary>
        /// Per-boid world matrices, index-aligned with _flock.Boids. The same list object is handed
        /// to the renderer, so later in-place updates reach it without another SetMatrices call.
        /// </summary>
        private List<Matrix4x4> _positions = new List<Matrix4x4>(100);
        
        FixedTickRate IFixedTick.Rate => FixedTickRate.Full;
        
        bool IFixedTick.Active => gameObject.activeInHierarchy;

        Vector3 IPlayerProximityHandler.Position => transform.position;

        /// <summary>
        /// Proximity reach is twice the bounds radius; for example, a radius of 10 gives 20 units.
        /// </summary>
        float IPlayerProximityHandler.ProximityDistance => _flockSettings.BoundsRadius * 2;

        bool IPlayerProximityHandler.InProximity { get; set; }

        public override Bounds GetBounds()
        {
            // Sphere bounds give a cube with side 2 × radius, and circle bounds give a flat square
            // with zero height, matching the boids' plane.
            return new Bounds(Vector3.zero, (_flockSettings.BoundsType == BoundsType.Sphere ? Vector3.one : new Vector3(1, 0, 1)) * (_flockSettings.BoundsRadius * 2));
        }

        public IList<IAttracterRepeller> Attracters => _attracters;
        
        public IList<IAttracterRepeller> Repellers => _repellers;

        /// <summary>
        /// Empty override, so the base class Start logic does not run for this fish.
        /// </summary>
        protected override void Start()
        {
        }
        
        private void OnEnable()
        {
            FixedTicker.Instance?.Add(this);
        }

        private void OnDisable()
        {
            FixedTicker.Instance?.Remove(this);
        }

        protected override void OnSubscribed(ICell cell)
        {
            // The first subscription builds the flock; later ones keep the same boids and only
            // scatter them again.
            if(_flock == null) CreateBoids(_flockSettings.FlockCount);
            else ReinitializeBoids();
            base.OnSubscribed(cell);
        }

        void IFixedTick.FixedTick()
        {
            if (global::LevelLoader.IsLoading(gameObject)) return;
            // Visibility comes from the renderer's LateUpdate, so an off-screen school does not
            // simulate at all until it becomes visible again.
            if (!FishRenderer.IsVisible()) return;
            UpdateBoids();
            FishRenderer.SetMatrices(_positions);
        }

        private void CreateBoids(int populationCount)
        {
            // A new flock and a new matrix list replace any earlier ones, which is why SetMatrices
            // is called again at the end.
            _flock = new BoidFlock(_flockSettings.BoundsRadius, _flockSettings.SimulationCells);
            _positions = new List<Matrix4x4>(populationCount);
            for (int i = 0; i < populationCount; i++)
            {
                // Start points are uniform inside a sphere of BoundsRadius around the object, and
                // each velocity has length at most 1. The Boid constructor then removes the y
                // values of circle-bound boids.
                var pos = transform.position + Random.insideUnitSphere * _flockSettings.BoundsRadius;
                var vel = Random.insideUnitSphere;
                var boid = new Boid(pos, vel, _flockSettings);
                _flock.Boids.Add(boid);
                _positions.Add(Matrix4x4.TRS(boid.Position, Quaternion.identity, Vector3.one));
            }
            
            _flock.Rebuild();
            
            FishRenderer.SetMatrices(_positions);
        }
        
        private void ReinitializeBoids()
        {
            for (int i = 0; i < _flock.Boids.Count; i++)
            {
                var boid = _flock.Boids[i];
                var pos = transform.position + Random.insideUnitSphere * _flockSettings.BoundsRadius;
                var vel = Random.insideUnitSphere;
                boid.Reinitialize(pos, vel);
            }
            
            _flock.Rebuild();
            
            // The matrices still hold the old positions until the next update rewrites them.
            FishRenderer.SetMatrices(_positions);
        }

        private void UpdateBoids()
        {
            ticks++;
            // For example, with SimulationTimestep 3 there are two bounds-only ticks and then a
            // flocking tick. That tick passes ticks (3) as the step, so the accumulated
            // acceleration is applied three times over.
            if (ticks >= _flockSettings.SimulationTimestep)
            {
                for (int i = 0; i < _flock.Boids.Count; i++)
                {
                    var boid = _flock.Boids[i];
                    // Neighbours are looked up within the cohesion distance, which is the outer
                    // limit of anything Interact counts.
                    var neighbours = _flock.FindNeighborsNear(boid.Position.x, boid.Position.y, _flockSettings.CohesionDistance);

                    boid.DoBounds(transform.position);
                    boid.DoFlock(neighbours);
                    boid.DoRepel(_repellers);
                    boid.DoUpdate(Time.deltaTime, ticks);
                    
                    // The heading blends the pre-update velocity toward the new one by
                    // Time.deltaTime and faces that direction, with world up as the up vector.
                    _positions[i] = Matrix4x4.TRS(boid.Position, Quaternion.LookRotation(Vector3.Lerp(boid.Vel, boid.Velocity, Time.deltaTime).normalized, Vector3.up), Vector3.one);
                }
                ticks = 0;
            }
            else
            {
                // Between flocking ticks, only the bounds and repel forces are added, with a step
                // of 1.
                for (int i = 0; i < _flock.Boids.Count; i++)
                {
                    var boid = _flock.Boids[i];
                    
                    boid.DoBounds(transform.position);
                    boid.DoRepel(_repellers);
                    boid.DoUpdate(Time.deltaTime, 1);
                    
                    _positions[i] = Matrix4x4.TRS(boid.Position, Quaternion.LookRotation(Vector3.Lerp(boid.Vel, boid.Velocity, Time.deltaTime).normalized, Vector3.up), Vector3.one);
                }
            }
            
            _flock.Rebuild();
        }

        void IPlayerProximityHandler.OnEnteredPlayerProximity(PlayerData player)
        {
        }

        void IPlayerProximityHandler.OnLeftPlayerProximity(PlayerData player)
        {
        }

        public override void Catch()
        {
            base.Catch();
        }

        public override bool CheckPositionInBounds(Vector3 position)
        {
            for (int i = 0; i < _flock.Boids.Count; i++)
            {
                var boid = _flock.Boids[i];
                // A point counts as inside the school only if it is within 0.1 units of some boid
                // (squared 0.01).
                if ((position - boid.Position).sqrMagnitude < PrinelixMath.Sqr(0.1f))
                    return true;
            }
            return false;
        }

        public override bool CheckPositionInInterestRadius(Vector3 position)
        {
            // The interest test uses the object's position and BoundsRadius, not the boids' actual
            // positions.
            return (transform.position - position).sqrMagnitude < PrinelixMath.Sqr(_flockSettings.BoundsRadius);
        }

        public override Serialization.Json.JObject Save()
        {
            var data = base.Save();
            // The population is stored as a float under "Pop" and cast back to int in Load.
            data.AddField("Pop", (float)_positions.Count);
            return data;
        }

        public override void Load(Serialization.Json.JObject data)
        {
            base.Load(data);
            // Loading builds a new flock of the saved size, replacing any existing one; a later
            // OnSubscribed then only scatters it again.
            CreateBoids((int)data.GetField("Pop").GetValue<float>());
        }
    }
}
