/*
 * Keeps a 3x3 block of square tiles, each GRID_DIMENSION units wide, centred under a followed
 * transform, and fills each tile with pooled objects placed on sampled terrain. Twice a second
 * CheckFollowingPosition finds the tile that holds the follower. When that is not the middle tile,
 * the layout is shifted through a second buffer: the row or column left behind is emptied and
 * reused on the new leading edge, and then all tiles are repositioned. A coroutine then fills, one
 * at a time, each tile still marked CanGenerate. IsGenerating stops any shift while a fill runs.
 */
using System.Collections.Generic;
using SharpNeatLib.Maths;
using UnityEngine;
using Random = SharpNeatLib.Maths.FastRandom;
using Prinelix.Events;
using MEC;
using Prinelix;

public class FollowSpawn : CellObjectSpawner, IHashCollection {
	/// <summary>
	/// One tile. Transform is the tile centre in world space, Objects is the parent of everything
	/// spawned in the tile, and CanGenerate marks an emptied tile that still needs filling.
	/// </summary>
	new private class SpawnGrid {
		public Transform Transform;
		public Transform Objects;
		public bool CanGenerate = true;

		public SpawnGrid(Transform transform) {
			this.Transform = transform;
		}
	}

	private const int GRID_SIZE = 3;

	/// <summary>
	/// Two 3x3 buffers. Index 0 is the live layout, read through _spawnGrids; index 1 is scratch
	/// that a shift writes into before the two are swapped. Slots are [x, y], with x growing east
	/// and y growing toward lower z.
	/// </summary>
	private SpawnGrid[][,] _spawnGridsBuffers;
	private SpawnGrid[,] _spawnGrids {
		get { return _spawnGridsBuffers[0]; }
		set { _spawnGridsBuffers[0] = value; }
	}

	private Random _random = new Random();

	/// <summary>
	/// Tile side in world units. The containment test uses GRID_DIMENSION / 2 with integer
	/// division, so 20 gives a half-width of 10.
	/// </summary>
	public static int GRID_DIMENSION = 20;

	public bool IsGenerating { get { return _masterUpdateCoroutine.IsValid && _masterUpdateCoroutine.IsRunning; } }

	/// <summary>
	/// Mirrors the grass option. When false, entries flagged grass are skipped on later fills, but
	/// objects already spawned stay.
	/// </summary>
	private bool _grass = true;

	[System.Serializable]public class BiomeGrid {
		public string name;
		public bool allBiomes;
		public Zone.BiomeType _biome;
		public GridObject[] biomeParameters;
	}
	[System.Serializable]public class GridObject {
		public GameObject[] objectsToSpawn;
		public LayerMask rayCastMasks;
		public bool cycleGrid;
		/// <summary>
		/// Compared with a draw of 0 to 99 using &lt;=, so 0 passes 1 draw in 100 and 99 or more
		/// always passes.
		/// </summary>
		public int rarity;
		public float minslope;
		public float minHeight;
		public bool randomYRotation;
		public bool grass;
		/// <summary>
		/// Lattice step in cycleGrid mode: 1 visits 20 x 20 = 400 points per tile, and 2 visits
		/// 100.
		/// </summary>
		public int gridCheckDensity = 1;
		/// <summary>
		/// In cycleGrid mode this caps the objects placed; otherwise it is the number of random
		/// attempts, whether they place or not.
		/// </summary>
		public int maxObjects = 1;
		public float align = 0.5f;
		/// <summary>
		/// Slope limits are degrees from vertical; height limits are the world y of the sampled
		/// point.
		/// </summary>
		public float maxslope = 90f;
		public float maxHeight = 50f;

		public GridObject() {
		}
	}

	[SerializeField] private BiomeGrid[] GridObjects2;
	private IPointSampler _sampler;

	private void Awake() {
		_sampler = new ZoneTerrainPointSampler();

		Prinelix.Events.EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
		LoadOptions();
	}

	public override void Initialize(Transform follow) {
		base.Initialize(follow);
		CreateGrid();
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		HashCollectionCache.Remove(this);
		Prinelix.Events.EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
		Timing.KillCoroutines(_gridUpdateCoroutine);
		Timing.KillCoroutines(_masterUpdateCoroutine);
	}

	private void EventManager_OptionsApplied(OptionsAppliedEvent e) {
		LoadOptions();
	}

	private void LoadOptions() {
		_grass = (Options.GraphicsSettings.Grass == Quality_Grass.ON);
	}

	private void CreateGrid() {
		_spawnGridsBuffers = new SpawnGrid[2][,];
		_spawnGridsBuffers[0] = new SpawnGrid[3, 3];
		_spawnGridsBuffers[1] = new SpawnGrid[3, 3];

		for (int x = 0; x < 3; x++) {
			for (int y = 0; y < 3; y++) {
				Transform gridTransform = new GameObject("Spawn_Grid_" + x + "_" + y).transform;
				gridTransform.gameObject.layer = gameObject.layer;
				gridTransform.transform.parent = transform;
				_spawnGrids[x, y] = new SpawnGrid(gridTransform);

				Transform combine = new GameObject(gridTransform.name + "_Combined").transform;
				combine.parent = gridTransform.transform;

				Transform objects = new GameObject(gridTransform.name + "_Objects").transform;
				objects.parent = gridTransform.transform;
				_spawnGrids[x, y].Objects = objects;
				_spawnGrids[x, y].CanGenerate = true;
			}
		}


		// Snaps the follower to the nearest tile centre. At x 37, z -12: 1.85 rounds to 2 and -0.6
		// rounds to -1, giving (40, 0, -20).
		Vector3 startingPosition = new Vector3(
			Mathf.RoundToInt(Following.position.x / GRID_DIMENSION) * GRID_DIMENSION,
			0,
			Mathf.RoundToInt(Following.position.z / GRID_DIMENSION) * GRID_DIMENSION
		);
		_spawnGrids[1, 1].Transform.position = startingPosition;


		UpdateGridPositions();
		UpdateGridObjects();


		// The first follow check runs after one second, then every half second.
		InvokeRepeating("CheckFollowingPosition", 1f, 0.5f);
		HashCollectionCache.Add(this);
	}

	private void CheckFollowingPosition() {
		if (IsGenerating || Following == null || LevelLoader.IsServerJoinInProgress) {
			return;
		}
		SpawnGrid center = null;
		int xOffset = 0, yOffset = 0;
		for (int x = 0; x < 3; x++) {
			for (int y = 0; y < 3; y++) {
				Vector3 position = _spawnGrids[x, y].Transform.position;

				if (Following.position.x >= position.x - GRID_DIMENSION / 2 &&
				    Following.position.x <= position.x + GRID_DIMENSION / 2 &&
				    Following.position.z >= position.z - GRID_DIMENSION / 2 &&
				    Following.position.z <= position.z + GRID_DIMENSION / 2) {
					center = _spawnGrids[x, y];
					// Offset that moves the found tile into the middle: a follower in [2,1] gives
					// xOffset -1 and yOffset 0.
					xOffset = 1 - x;
					yOffset = 1 - y;
					break;
				}
			}
		}


		if (center != _spawnGrids[1, 1]) {
			// The follower is outside all nine tiles. The centre moves to the snapped follower
			// position, and offsets of 3 push every tile out of range, so all nine are emptied.
			// Since (3 + x + 3) % 3 equals x, the layout itself is unchanged.
			if (center == null) {
				Vector3 position = new Vector3(Mathf.Round(Following.position.x / GRID_DIMENSION) * GRID_DIMENSION, 0, Mathf.Round(Following.position.z / GRID_DIMENSION) * GRID_DIMENSION);
				_spawnGrids[1, 1].Transform.position = position;
				xOffset = 3;
				yOffset = 3;
			}


			for (int x = 0; x < 3; x++) {
				for (int y = 0; y < 3; y++) {
					int newX = x + xOffset;
					int newY = y + yOffset;

					// A tile that falls off the edge is emptied and marked for refill. With
					// xOffset -1, column x=0 gets newX -1, is cleared, and wraps to column 2, the
					// new leading edge.
					if (newX < 0 || newX > 2 || newY < 0 || newY > 2) {
						int n = _spawnGrids[x, y].Objects.childCount;
						for (int i = 0; i < n; i++) {
							// DestroyPooled leaves the child under its holder, so children are
							// taken by index from the last down.
							ObjectPoolManager.DestroyPooled(_spawnGrids[x, y].Objects.GetChild(n - 1 - i).gameObject);
						}
						_spawnGrids[x, y].CanGenerate = true;
					}

					// Wraps into 0..2. Each tile lands in a distinct slot, so the scratch buffer
					// is fully rewritten.
					newX = (3 + newX) % 3;
					newY = (3 + newY) % 3;
					_spawnGridsBuffers[1][newX, newY] = _spawnGrids[x, y];
				}
			}


			// The shifted layout becomes live, and the old array becomes the next scratch buffer.
			SpawnGrid[,] temp = _spawnGridsBuffers[0];
			_spawnGridsBuffers[0] = _spawnGridsBuffers[1];
			_spawnGridsBuffers[1] = temp;


			UpdateGridPositions();
		}

		// Runs on every check, shifted or not, so any tile still marked CanGenerate gets filled.
		UpdateGridObjects();
	}

	private void UpdateGridPositions() {
		// Places the eight neighbours one tile away from the centre: y index 0 lies toward +z and
		// x index 0 toward -x. Neighbours take this object's y; the centre keeps its own.
		_spawnGrids[0, 0].Transform.position = new Vector3(_spawnGrids[1, 1].Transform.position.x - GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Transform.position.z + GRID_DIMENSION);
		_spawnGrids[0, 1].Transform.position = new Vector3(_spawnGrids[1, 1].Transform.position.x - GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Transform.position.z);
		_spawnGrids[0, 2].Transform.position = new Vector3(_spawnGrids[1, 1].Transform.position.x - GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Transform.position.z - GRID_DIMENSION);
		_spawnGrids[1, 0].Transform.position = new Vector3(_spawnGrids[1, 1].Transform.position.x, transform.position.y, _spawnGrids[1, 1].Transform.position.z + GRID_DIMENSION);
		_spawnGrids[1, 2].Transform.position = new Vector3(_spawnGrids[1, 1].Transform.position.x, transform.position.y, _spawnGrids[1, 1].Transform.position.z - GRID_DIMENSION);
		_spawnGrids[2, 0].Transform.position = new Vector3(_spawnGrids[1, 1].Transform.position.x + GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Transform.position.z + GRID_DIMENSION);
		_spawnGrids[2, 1].Transform.position = new Vector3(_spawnGrids[1, 1].Transform.position.x + GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Transform.position.z);
		_spawnGrids[2, 2].Transform.position = new Vector3(_spawnGrids[1, 1].Transform.position.x + GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Transform.position.z - GRID_DIMENSION);
	}

	private CoroutineHandle _masterUpdateCoroutine;
	private CoroutineHandle _gridUpdateCoroutine;

	private void UpdateGridObjects() {
		// IsGenerating reads this handle, which blocks shifts until the whole pass ends.
		_masterUpdateCoroutine = Timing.RunCoroutine(UpdateGridObjects_Sequence(true));
	}

	private const int MAX_SAMPLES_PER_FRAME = 400;

	/// <summary>
	/// Shared by all tiles in a pass and reset once per pass, so the yield every 400 accepted
	/// samples counts across tiles, not per tile.
	/// </summary>
	private int _samplesCounter;
	private IEnumerator<float> UpdateGridObjects_Sequence(bool distributed) {

		_samplesCounter = 0;
		for (int x = 0; x < 3; x++) {
			for (int y = 0; y < 3; y++) {
				SpawnGrid grid = _spawnGrids[x, y];

				// Tiles are filled strictly one after another, each awaited before the next. A
				// tile whose position hash HashCollectionCache.HasHash reports is skipped and
				// keeps CanGenerate.
				if (grid.CanGenerate && !HashCollectionCache.HasHash(this, Vector3Tools.Hash(grid.Transform.position), false)) {
					_gridUpdateCoroutine = Timing.RunCoroutine(CreateGridObjects_Sequence(grid, MAX_SAMPLES_PER_FRAME));
					yield return Timing.WaitUntilDone(_gridUpdateCoroutine);
				}
			}
		}
	}

	private IEnumerator<float> CreateGridObjects_Sequence(SpawnGrid grid, int samplesPerStep) {
		if (Following == null) {
			yield break;
		}

		// Cleared before the deep sea exit, so a deep sea tile is not retried until a shift
		// empties it.
		grid.CanGenerate = false;

		// The seed is the tile centre's x + z; for example (40, 0, -20) seeds 20. Refilling a tile
		// at the same position therefore replays the same draws.
		_random.Reinitialise((int)(grid.Transform.position.x + grid.Transform.position.z));
		// The biome is read at the follower's position and applies to the whole tile.
		Zone.BiomeType currentBiome = StrandedWorld.GetBiome(Following.position);

		if (currentBiome == Zone.BiomeType.DEEP_SEA) {
			yield break;
		}

		_sampler.Init(grid.Transform.position);
		foreach (BiomeGrid biomeGrid in GridObjects2) {
			foreach (GridObject grobject in biomeGrid.biomeParameters) {
				if (!_grass && grobject.grass) {
					continue;
				}

				// In the MISSION biome, only groups whose _biome is MISSION are used. This is the
				// only biome filter applied here.
				if (currentBiome == Zone.BiomeType.MISSION && biomeGrid._biome != Zone.BiomeType.MISSION) {
					continue;
				}

				if (grobject.cycleGrid) {
					int curObjectCount = 0;
					// Walks offsets from -10 to 9 on each axis. Once maxObjects are placed,
					// continue skips the remaining points.
					for (int x = 0; x < GRID_DIMENSION; x += grobject.gridCheckDensity) {
						for (int y = 0; y < GRID_DIMENSION; y += grobject.gridCheckDensity) {
							if (curObjectCount >= grobject.maxObjects) {
								continue;
							}

							Vector3 pos = grid.Transform.position + new Vector3(x - GRID_DIMENSION / 2, 50, y - GRID_DIMENSION / 2);
							// Drawn for every point, whatever the rarity result or
							// randomYRotation.
							int randRot = _random.Next(360);

							if (_random.Next(100) <= grobject.rarity) {
								_samplesCounter++;
								// Yields one frame each time the pass-wide counter reaches a
								// multiple of samplesPerStep.
								if (_samplesCounter % samplesPerStep == 0) {
									yield return 0f;
								}

								Sample sample;
								if (_sampler.TryGetSample(pos, out sample)) {
									// Angle between the surface normal and up, in degrees: flat
									// ground gives 0, and a normal of (0, 0.866, 0.5) gives 30.
									float d = Mathf.Acos(Vector3.Dot(sample.Normal, Vector3.up)) * Mathf.Rad2Deg;
									Vector3 hit = sample.Point;

									if (d >= grobject.minslope && d <= grobject.maxslope && hit.y >= grobject.minHeight && hit.y <= grobject.maxHeight) {
										// The point and the normal are both converted into this
										// object's local space before the rotation is built.
										hit = transform.worldToLocalMatrix.MultiplyPoint3x4(hit);
										
										Vector3 normal = transform.worldToLocalMatrix.MultiplyVector(sample.Normal);
										// Align 0 keeps objects upright and 1 follows the surface;
										// 0.5 tilts halfway, renormalised after the lerp.
										Vector3 newNormal = Vector3.Lerp(Vector3.up, normal, grobject.align).normalized;
										Quaternion rotation = Quaternion.FromToRotation(Vector3.up, newNormal);

										int id = _random.Next(grobject.objectsToSpawn.Length);
										GameObject newPlaceable = (GameObject)ObjectPoolManager.CreatePooled(grobject.objectsToSpawn[id], hit, rotation);

										if (grobject.randomYRotation) {
											newPlaceable.transform.Rotate(Vector3.up * randRot);
										}
										// Parenting under the tile's holder lets a later shift or
										// ClearPatch find the object and return it.
										newPlaceable.transform.parent = grid.Objects;
										curObjectCount++;
									}
								}
							}
						}
					}
				} else {
					int curObjectCount = 0;
					while (curObjectCount < grobject.maxObjects) {
						// Offsets run from -10 to 9, since the upper bound of Next is exclusive.
						int x = _random.Next(-GRID_DIMENSION / 2, GRID_DIMENSION / 2);
						int y = _random.Next(-GRID_DIMENSION / 2, GRID_DIMENSION / 2);

						Vector3 pos = grid.Transform.position + new Vector3(x, 50, y);
						int randRot = _random.Next(360);

						if (_random.Next(100) <= grobject.rarity) {
							_samplesCounter++;
							if (_samplesCounter % samplesPerStep == 0) {
								yield return 0f;
							}

							Sample sample;
							if (_sampler.TryGetSample(pos, out sample)) {
								float d = Mathf.Acos(Vector3.Dot(sample.Normal, Vector3.up)) * Mathf.Rad2Deg;
								Vector3 hit = sample.Point;

								if (d >= grobject.minslope && d <= grobject.maxslope && hit.y >= grobject.minHeight && hit.y <= grobject.maxHeight) {
									hit = transform.worldToLocalMatrix.MultiplyPoint3x4(hit);
									
									Vector3 normal = transform.worldToLocalMatrix.MultiplyVector(sample.Normal);
									Vector3 newNormal = Vector3.Lerp(Vector3.up, normal, grobject.align).normalized;
									Quaternion rotation = Quaternion.FromToRotation(Vector3.up, newNormal);

									int id = this._random.Next(grobject.objectsToSpawn.Length);
									GameObject newPlaceable = (GameObject)ObjectPoolManager.CreatePooled(grobject.objectsToSpawn[id], hit, rotation);

									if (grobject.randomYRotation) {
										newPlaceable.transform.Rotate(Vector3.up * randRot);
									}
									newPlaceable.transform.parent = grid.Objects;
								}
							}
						}
						// Counts every attempt, so this branch stops after maxObjects tries even
						// if none of them placed an object.
						curObjectCount++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns to the pool every spawned object in all nine tiles whose 3D distance from position
	/// is within radius. CanGenerate is left as it is, so cleared spots are not refilled until the
	/// tile shifts out.
	/// </summary>
	public void ClearPatch(Vector3 position, float radius) {
		foreach (SpawnGrid grid in _spawnGrids) {
			// Iterates the spawned objects under the tile's Objects holder, from the last child
			// down, so removing a child does not skip the next one.
			Transform objects = grid.Objects;
			for (int i = objects.childCount - 1; i >= 0; i--) {
				Transform current = objects.GetChild(i);
				if (Vector3.Distance(current.position, position) <= radius) {
					ObjectPoolManager.DestroyPooled(current.gameObject);
				}
			}
		}

	}

	/// <summary>
	/// True when any of the nine tile centres gives the same value under Vector3Tools.Hash.
	/// </summary>
	bool IHashCollection.HasHash(int hash) {
		for (int x = 0; x < GRID_SIZE; x++) {
			for (int y = 0; y < GRID_SIZE; y++) {
				if (Vector3Tools.Hash(_spawnGrids[x, y].Transform.position) == hash) {
					return true;
				}
			}
		}
		return false;
	}
}
