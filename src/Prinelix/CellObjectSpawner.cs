/*
 * Keeps a 3 × 3 grid of square cells around a followed transform and fills each cell with objects
 * made from a list of per-prefab settings. Initialize builds the grid, and a repeating timer then
 * calls UpdateCenterCell. That method finds the cell holding the followed position, moves cells
 * that fall off one edge to the opposite edge through a second buffer, re-lays positions around
 * the centre and regenerates any cell not marked Generated. Generation reseeds a shared FastRandom
 * from the cell's Id and runs even, radial or random placement through the settings' modifiers and
 * validators. Cell position hashes are exposed through HashCollectionCache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SharpNeatLib.Maths;
using Sirenix.OdinInspector;

using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;

namespace Prinelix
{
    /// <summary>
    /// The grid exists only after Initialize has run, so members that read _cells, HasHash among
    /// them, need Initialize to have been called first.
    /// </summary>
    public class CellObjectSpawner<TCellObject> : CellObjectSpawner, IHashCollection
        where TCellObject : MonoBehaviour, ICellObject
    {

        [Tooltip( "Hash offset to separate cell comparisons for spawners that share the same type if needed." ), SerializeField]
        int _hashOffset;
        /// <summary>
        /// Grid side length, giving 3 × 3 = 9 cells. They are stored row by row as i * CELLS + j,
        /// with i stepping along z and j along x, so index 4 is the centre.
        /// </summary>
        const int CELLS = 3;
        /// <summary>
        /// Doubled to 16, this is the world-space step that grid centres snap to. EvenPlacement
        /// also caps its points per axis at this value.
        /// </summary>
        const int CELL_RESOLUTION = 8;
        /// <summary>
        /// Side length of each cell in world units, and also the spacing between neighbouring cell
        /// centres.
        /// </summary>
        [SerializeField] int _cellWidth = 20;
        [SerializeField] ICreateCellObjects<TCellObject> _cellObjectCreator;
        [SerializeField] IFreeCellObjects<TCellObject> _cellObjectDestroyer;
        [SerializeField] List<CellObjectSettings<TCellObject>> _cellObjectsSettings;
        /// <summary>
        /// Saved object records keyed by cell Id and filled by SaveCellObjects. An existing entry
        /// is cleared and refilled rather than replaced.
        /// </summary>
        Dictionary<int, IList<JObject>> _cellObjectsDataCache = new Dictionary<int, IList<JObject>>();
        /// <summary>
        /// Two grids of 9 cells. Index 0 is the live grid read through _cells. Index 1 is scratch
        /// space that UpdateCenterCell writes the shifted layout into before the two arrays are
        /// swapped.
        /// </summary>
        Cell<TCellObject>[][] _cellsBuffers;
        /// <summary>
        /// Reused result list for the three placement methods. Each call clears it, so a caller
        /// must finish with the returned list before the next call.
        /// </summary>
        List<Placement> _placements = new List<Placement>();
        /// <summary>
        /// Reseeded from each cell's Id before that cell is generated, so the draws taken for a
        /// cell repeat each time it is regenerated.
        /// </summary>
        FastRandom _random = new FastRandom();

        /// <summary>
        /// Returns true when any live cell's position hash plus _hashOffset equals hash, found by a
        /// linear scan over the 9 cells.
        /// </summary>
        bool IHashCollection.HasHash( int hash )
        {
            for ( int i = 0; i < _cells.Length; ++i )
            {
                if ( _cells[i].Position.Hash() + _hashOffset == hash )
                {
                    return true;
                }
            }
            return false;
        }

        public IList<CellObjectSettings<TCellObject>> CellObjectsSettings
        {
            get
            {
                return _cellObjectsSettings;
            }
        }

        /// <summary>
        /// With the default width of 20 this is 10. It serves as a cell's half-extent in
        /// containment tests and as the offset from a cell's centre to its lower corner.
        /// </summary>
        protected float HalfCellWidth
        {
            get
            {
                return _cellWidth * 0.5f;
            }
        }

        Cell<TCellObject>[] _cells
        {
            get
            {
                return _cellsBuffers[0];
            }
            set
            {
                _cellsBuffers[0] = value;
            }
        }

        /// <summary>
        /// CreateCells reads Following, so it runs after the base call.
        /// </summary>
        public override void Initialize( Transform follow )
        {
            base.Initialize( follow );
            CreateCells();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Undoes the HashCollectionCache.Add made at the end of CreateCells.
            HashCollectionCache.Remove( this );
        }

        void CreateCells()
        {
            // Both buffers are allocated here, so later grid shifts only swap them and allocate
            // nothing.
            _cellsBuffers = new Cell<TCellObject>[ 2 ][];
            _cellsBuffers[ 0 ] = new Cell<TCellObject>[ CELLS * CELLS ];
            _cellsBuffers[ 1 ] = new Cell<TCellObject>[ CELLS * CELLS ];

            // Position cells at smoothed rounded player position.
            Vector3 playerSmoothPos = new Vector3( 
                Mathf.Round( Following.position.x / ( CELL_RESOLUTION * 2 ) ) * ( CELL_RESOLUTION * 2 ),
                0,
                Mathf.Round( Following.position.z / ( CELL_RESOLUTION * 2 ) ) * ( CELL_RESOLUTION * 2 ) );

            // Worked example with width 20: j - 1.5 gives -1.5, -0.5 and 0.5, so the x offsets are
            // -30 + 10, -10 + 10 and 10 + 10, i.e. -20, 0 and +20 from the snapped point, and the
            // centre cell sits exactly on that point. For a followed x of 23, 23 / 16 rounds to 1,
            // so the snap is 16 and the columns sit at -4, 16 and 36.
            for ( int j = 0; j < CELLS; j++ )
            {
                for ( int i = 0; i < CELLS; i++ )
                {
                    float x = j - CELLS / 2.0f;
                    float y = i - CELLS / 2.0f;
                    Vector3 position = Vector3.zero;
                    position.x = playerSmoothPos.x + x * _cellWidth + HalfCellWidth;
                    position.z = playerSmoothPos.z + y * _cellWidth + HalfCellWidth;

                    // Each cell gets its own GameObject under the spawner, with an Objects child
                    // at the same spot that spawned objects are parented to.
                    GameObject cell = new GameObject( "Cell" );
                    cell.transform.parent = transform;
                    cell.transform.position = position;

                    GameObject container = new GameObject( "Objects" );
                    container.transform.parent = cell.transform;
                    container.transform.localPosition = Vector3.zero;

                    var newCell = new Cell<TCellObject>( cell.transform, Vector3.one * _cellWidth );
                    newCell.ObjectContainer = container.transform;
                    // When a cell raises CellObjectFreed, the object is handed to the configured
                    // destroyer.
                    newCell.CellObjectFreed += FreeCellObject;
                    _cells[ i * CELLS + j ] = newCell;
                }
            }

            // Positions are re-laid around the centre cell before objects are generated, so
            // placement reads the final cell positions.
            UpdateCellPositions();
            UpdateCellObjects();

            // Store hash after cells are populated.
            HashCollectionCache.Add( this );

            // The method is named by string, so renaming UpdateCenterCell means changing this
            // string too. The first call comes after 1 second, then one every 0.5 seconds.
            InvokeRepeating( "UpdateCenterCell", 1, 0.5f );
        }

        /// <summary>
        /// Runs on the repeating timer. It finds which cell holds the followed x/z, moves cells so
        /// that cell becomes the centre, then repositions the grid and regenerates what is needed.
        /// </summary>
        void UpdateCenterCell()
        {
            // Nothing moves while the followed transform is gone or a server join is under way.
            if ( Following.IsNullOrDestroyed() || LevelLoader.IsServerJoinInProgress )
            {
                return;
            }

            Vector3 localPos = Following.position;
            Cell<TCellObject> nextCell = null;
            int indexOffsetX = 0;
            int indexOffsetY = 0;

            for ( int j = 0; j < CELLS; j++ )
            {
                for ( int i = 0; i < CELLS; i++ )
                {
                    Cell<TCellObject> cell = _cells[ i * CELLS + j ];

                    // The bounds are strict, so a point lying exactly on a shared edge matches no
                    // cell.
                    if ( localPos.x > cell.Position.x - HalfCellWidth &&
                         localPos.x < cell.Position.x + HalfCellWidth &&
                         localPos.z > cell.Position.z - HalfCellWidth &&
                         localPos.z < cell.Position.z + HalfCellWidth ) 
                    {
                        nextCell = cell;
                        // The offsets say how far cells must move to bring the hit cell to the
                        // centre. A hit at j = 2, the +x column, gives indexOffsetX = -1.
                        indexOffsetX = 1 - j;
                        indexOffsetY = 1 - i;
                        // This leaves only the inner loop and the outer loop keeps scanning, but
                        // the cells tile without overlap, so no second cell can match.
                        break;
                    }
                }
            }

            // Past the outer edge of the grid no cell matches, so the grid is rebuilt around the
            // snapped followed position instead of shifted.
            if ( nextCell == null )
            {
                Cell<TCellObject> center = _cells[ CELLS * CELLS / 2 ];
                // HalfCellWidth * CELLS is 1.5 cell widths (30 at width 20), which is the grid's
                // outer edge measured from the centre.
                if ( Mathf.Abs( localPos.x - center.Position.x ) > HalfCellWidth * CELLS ||
                     Mathf.Abs( localPos.z - center.Position.z ) > HalfCellWidth * CELLS )
                {
                    // Only the centre moves here, and UpdateCellPositions below places the other
                    // eight cells around it. Clearing Generated and Loaded makes every cell
                    // regenerate.
                    center.Position = new Vector3(
                        Mathf.Round( localPos.x / ( CELL_RESOLUTION * 2 ) ) * ( CELL_RESOLUTION * 2 ),
                        0,
                        Mathf.Round( localPos.z / ( CELL_RESOLUTION * 2 ) ) * ( CELL_RESOLUTION * 2 ) );
                    for ( int k = 0; k < _cells.Length; k++ )
                    {
                        _cells[k].Generated = false;
                        _cells[k].Loaded = false;
                    }
                }
            }

            const int CENTER_INDEX = CELLS * CELLS / 2;
            // This branch is also taken when nextCell is null. The offsets are then 0 and every
            // cell maps to its own slot, so the buffers swap without any cell moving.
            if ( nextCell != _cells[ CENTER_INDEX ] )
            {
                for ( int j = 0; j < CELLS; j++ )
                {
                    for ( int i = 0; i < CELLS; i++ )
                    {
                        Cell<TCellObject> cell = _cells[ i * CELLS + j ];

                        int shiftX = j + indexOffsetX;
                        int shiftY = i + indexOffsetY;
                        
                        // A cell whose shifted index falls outside 0..2 drops off one edge, so it
                        // is marked for regeneration and wraps to the opposite edge. With
                        // indexOffsetX = -1, column 0 goes to -1 and wraps to (3 - 1) % 3 = 2,
                        // becoming the new +x column, while columns 1 and 2 move to 0 and 1.
                        if ( shiftX < 0 || shiftX > CELLS-1 || shiftY < 0 || shiftY > CELLS-1 )
                        {
                            cell.Generated = false;
                            cell.Loaded = false;
                        }

                        shiftX = ( CELLS + shiftX ) % CELLS;
                        shiftY = ( CELLS + shiftY ) % CELLS;

                        // The shifted layout goes into the second buffer because shifting in place
                        // would overwrite cells not yet read. The mapping is a permutation, so
                        // every slot of buffer 1 is filled.
                        _cellsBuffers[1][ shiftY * CELLS + shiftX ] = cell;
                    }
                }

                // Swapping makes the shifted layout live and keeps the old array as the next
                // scratch buffer.
                Cell<TCellObject>[] newBuffer = _cellsBuffers[0];
                _cellsBuffers[0] = _cellsBuffers[1];
                _cellsBuffers[1] = newBuffer;
            }
            

            // The new centre keeps its world position and the rest are moved around it, which
            // carries recycled cells to the far side.
            UpdateCellPositions();
            UpdateCellObjects();
        }

        /// <summary>
        /// Places each cell at its column and row offset from the centre cell: j = 0 gets offsetX =
        /// -width and j = 2 gets +width, and y is always 0.
        /// </summary>
        void UpdateCellPositions()
        {
            const int CENTER_INDEX = CELLS * CELLS / 2;
            Cell<TCellObject> center = _cells[ CENTER_INDEX ];

            for ( int j = 0; j < CELLS; j++ )
            {
                for ( int i = 0; i < CELLS; i++ )
                {
                    int index = i * CELLS + j;
                    float offsetX = ( 1 - j ) * -_cellWidth;
                    float offsetZ = ( 1 - i ) * -_cellWidth;

                    _cells[index].Position =
                        new Vector3( center.Position.x + offsetX, 0, center.Position.z + offsetZ );
                }
            }
        }

        /// <summary>
        /// Each cell is regenerated if needed and its LOD is reassigned by slot, so a cell moved
        /// into or out of the centre changes level.
        /// </summary>
        void UpdateCellObjects()
        {
            for ( int j = 0; j < CELLS; j++ )
            {
                for ( int i = 0; i < CELLS; i++ )
                {
                    int index = i * CELLS + j;
                    Cell<TCellObject> cell = _cells[index];
                    UpdateCellObjects( cell );
                    UpdateCellLodLevel( index );
                }
            }
        }

        /// <summary>
        /// Cells already marked Generated keep their objects.
        /// </summary>
        void UpdateCellObjects( Cell<TCellObject> cell )
        {
            if ( cell.Generated )
            {
                return;
            }

            // When HashCollectionCache.HasHash, given this spawner, the offset hash and false,
            // returns true, the cell is left untouched. Generated stays false, so the check
            // repeats on every later update.
            if ( HashCollectionCache.HasHash( this, cell.Position.Hash() + _hashOffset, false ) )
            {
                return;
            }

            // Old objects are freed before new ones are made, so a recycled cell holds no objects
            // from its previous position.
            ClearCellObjects( cell );
            CreateCellObjects( cell );
        }

        void UpdateCellLodLevel( int index )
        {
            const int CENTER_INDEX = CELLS * CELLS / 2;
            // The centre slot gets LOD 0 and the eight surrounding slots get LOD 1.
            var lod = index == CENTER_INDEX ? 0 : 1;
            _cells[index].Lod = lod;
        }

        void FreeCellObject( TCellObject cellObject )
        {
            _cellObjectDestroyer.FreeCellObject( cellObject );
        }

        void ClearCellObjects( Cell<TCellObject> cell )
        {
            // Walking backwards keeps every index valid whether or not RemoveCellObject shrinks
            // Objects. Clear then empties the list either way.
            for ( int i = cell.Objects.Count - 1; i >= 0; i-- )
            {
                var cellObject = cell.Objects[i];
                cell.RemoveCellObject( cellObject );
                FreeCellObject( cellObject );
            }
            cell.Objects.Clear();
            cell.ResetLod();
        }

        void CreateCellObjects( Cell<TCellObject> cell )
        {
            // Set before placing, so the cell is not regenerated until UpdateCenterCell clears the
            // flag.
            cell.Generated = true;
            // RandomHeightInRange draws from UnityEngine.Random rather than this generator, so its
            // heights are not part of the repeated sequence.
            _random.Reinitialise( cell.Id );

            for ( int j = 0; j < _cellObjectsSettings.Count; j++ )
            {
                var cellObjectSettings = _cellObjectsSettings[j];

                // Settings with MaximumInstances 0 draw no random numbers, so they do not shift
                // the sequence seen by later settings.
                if ( cellObjectSettings.MaximumInstances == 0 )
                {
                    continue;
                }

                IList<Placement> placements = null;
                // Any DistributionType other than Even or Radial falls back to RandomPlacement.
                switch ( cellObjectSettings.DistributionType )
                {
                    case DistributionType.Even:
                        placements = EvenPlacement( cell.Position, cellObjectSettings );
                        break;
                    case DistributionType.Radial:
                        placements = RadialPlacement( cell.Position, cellObjectSettings );
                        break;
                    default:
                        placements = RandomPlacement( cell.Position, cellObjectSettings );
                        break;
                }

                // The list is the shared _placements, and it is consumed fully here before the
                // next settings entry clears it.
                for ( var i = 0; i < placements.Count; i++ )
                {
                    var placement = placements[i];
                    // Objects come from the configured creator and are parented under the cell's
                    // Objects container at the placement's position and rotation.
                    var cellObject = _cellObjectCreator.CreateCellObject( cellObjectSettings.Prefab );
                    cellObject.transform.parent = cell.ObjectContainer;
                    cellObject.transform.position = placement.Position;
                    cellObject.transform.rotation = placement.Rotation;
                    cell.AddCellObject( cellObject );
                }
            }
        }

        /// <summary>
        /// Makes up to 12 attempts per instance and keeps at most one placement per instance, so
        /// the result holds between 0 and MaximumInstances entries.
        /// </summary>
        IList<Placement> RandomPlacement( Vector3 center, CellObjectSettings<TCellObject> settings )
        {
            _placements.Clear();

            var maxInstances = settings.MaximumInstances;
            const int MAX_ATTEMPTS = 12;
            for ( var i = 0; i < maxInstances; i++ )
            {
                for ( var j = 0; j < MAX_ATTEMPTS; j++ )
                {
                    // FastRandom.Next(100) yields 0 to 99, so an attempt goes on when the draw is
                    // at most Rarity. Rarity 30 lets 31 of the 100 values through, and 99 or more
                    // lets all of them through.
                    if ( _random.Next( 100 ) > settings.Rarity )
                    {
                        continue;
                    }

                    // One sign is shared by the X and Z jitter.
                    var randomizePosSign = _random.NextDouble() > 0.5f ? -1 : 1;
                    var randomizePosX = (float)_random.NextDouble() * settings.XPositionJitter * randomizePosSign;
                    var randomizePosZ = (float)_random.NextDouble() * settings.ZPositionJitter * randomizePosSign;

                    // The base offset from the cell's corner lies in [jitter, _cellWidth). Example
                    // with width 20 and XPositionJitter 2: a draw of 0.5 gives 2 + 0.5 * 18 = 11,
                    // and a jitter draw of 0.25 with sign -1 gives -0.5. With centre x 100 that
                    // yields 100 - 10 + 11 - 0.5 = 100.5. The whole range lies between 90 and 112,
                    // up to one jitter past the cell's far edge.
                    var randomPosX = settings.XPositionJitter + (float)_random.NextDouble() * ( _cellWidth - settings.XPositionJitter );
                    var randomPosZ = settings.ZPositionJitter + (float)_random.NextDouble() * ( _cellWidth - settings.ZPositionJitter );

                    Vector3 position = Vector3.zero;
                    position.x = center.x - HalfCellWidth + randomPosX + randomizePosX;
                    position.z = center.z - HalfCellWidth + randomPosZ + randomizePosZ;

                    Placement placement = new Placement( position, Quaternion.identity );

                    // Modifiers run in array order and change the placement in place before
                    // validation.
                    if ( settings.PlacementModifiers != null )
                    {
                        for ( var k = 0; k < settings.PlacementModifiers.Length; k++ )
                        {
                            settings.PlacementModifiers[k].ModifyPlacement( ref placement, settings );
                        }
                    }

                    var validPlacement = true;
                    if ( settings.PlacementValidators != null )
                    {
                        for ( var k = 0; k < settings.PlacementValidators.Length; k++ )
                        {
                            // The first failing validator rejects the attempt, and the next
                            // attempt draws fresh values.
                            if ( !settings.PlacementValidators[k].ValidatePlacement( placement, settings ) )
                            {
                                validPlacement = false;
                                break;
                            }
                        }
                    }

                    if ( validPlacement )
                    {
                        _placements.Add( placement );
                        // One valid placement ends the attempts for this instance.
                        break;
                    }
                }
            }

            return _placements;
        }

        /// <summary>
        /// Uses the same attempt and Rarity rules as RandomPlacement, but scatters around the cell
        /// centre within the jitter box, clipped to a circle of radius HalfCellWidth.
        /// </summary>
        IList<Placement> RadialPlacement( Vector3 center, CellObjectSettings<TCellObject> settings )
        {
            _placements.Clear();
            var maxInstances = settings.MaximumInstances;
            const int MAX_ATTEMPTS = 12;
            for ( var i = 0; i < maxInstances; i++ )
            {
                for ( var j = 0; j < MAX_ATTEMPTS; j++ )
                {
                    if ( _random.Next( 100 ) > settings.Rarity )
                    {
                        continue;
                    }

                    var randomizePosSign = _random.NextDouble() > 0.5f ? -1 : 1;
                    Vector3 randomPos = Vector3.zero;
                    randomPos.x = (float)_random.NextDouble() * randomizePosSign * settings.XPositionJitter;
                    randomPos.z = (float)_random.NextDouble() * randomizePosSign * settings.ZPositionJitter;
                    // Offsets that trip this check are scaled to length HalfCellWidth. With width
                    // 20, (13.5, 0, 13.5) becomes about (7.07, 0, 7.07).
                    if ( randomPos.sqrMagnitude > HalfCellWidth.Sqr() )
                    {
                        randomPos.Normalize();
                        randomPos *= HalfCellWidth;
                    }

                    // The placement takes the cell centre's y of 0 unless a modifier changes it.
                    Placement placement = new Placement( center + randomPos, Quaternion.identity );

                    if ( settings.PlacementModifiers != null )
                    {
                        for ( var k = 0; k < settings.PlacementModifiers.Length; k++ )
                        {
                            settings.PlacementModifiers[k].ModifyPlacement( ref placement, settings );
                        }
                    }

                    var validPlacement = true;
                    if ( settings.PlacementValidators != null )
                    {
                        for ( var k = 0; k < settings.PlacementValidators.Length; k++ )
                        {
                            if ( !settings.PlacementValidators[k].ValidatePlacement( placement, settings ) )
                            {
                                validPlacement = false;
                                break;
                            }
                        }
                    }

                    if ( validPlacement )
                    {
                        _placements.Add( placement );
                        break;
                    }
                }
            }

            return _placements;
        }

        /// <summary>
        /// Lays a square lattice over the cell and tests each point once, with no retries.
        /// </summary>
        IList<Placement> EvenPlacement( Vector3 center, CellObjectSettings<TCellObject> settings )
        {
            _placements.Clear();
            // Spacing is the width divided by min(8, sqrt(MaximumInstances)). Width 20 with 16
            // instances gives sqrt 4 and interval 5, so points sit at 2.5, 7.5, 12.5 and 17.5 per
            // axis, 16 in all. 100 instances are capped at 8 per axis, giving interval 2.5 and 64
            // points. 5 instances give an interval of about 8.94 and points at about 4.47 and
            // 13.42, 4 in all.
            var interval = _cellWidth / Mathf.Min( CELL_RESOLUTION, Mathf.Sqrt( settings.MaximumInstances ) );
            var intervalHalf = interval / 2.0f;
            for ( var j = intervalHalf; j < _cellWidth; j += interval )
            {
                for ( var i = intervalHalf; i < _cellWidth; i += interval )
                {
                    // Jitter is drawn before the Rarity test, so each lattice point uses the same
                    // random draws whether or not it is kept.
                    var randomizePosSign = _random.NextDouble() > 0.5f ? -1 : 1;
                    var randomPosX = (float)_random.NextDouble() * settings.XPositionJitter * randomizePosSign;
                    var randomPosZ = (float)_random.NextDouble() * settings.ZPositionJitter * randomizePosSign;

                    if ( _random.Next( 100 ) > settings.Rarity )
                    {
                        continue;
                    }

                    Vector3 position = Vector3.zero;
                    // j runs along x and i along z, both measured from the cell's lower corner.
                    position.x = center.x - HalfCellWidth + j + randomPosX;
                    position.z = center.z - HalfCellWidth + i + randomPosZ;

                    Placement placement = new Placement( position, Quaternion.identity );

                    if ( settings.PlacementModifiers != null )
                    {
                        for ( var k = 0; k < settings.PlacementModifiers.Length; k++ )
                        {
                            settings.PlacementModifiers[k].ModifyPlacement( ref placement, settings );
                        }
                    }

                    var validPlacement = true;
                    if ( settings.PlacementValidators != null )
                    {
                        for ( var k = 0; k < settings.PlacementValidators.Length; k++ )
                        {
                            if ( !settings.PlacementValidators[k].ValidatePlacement( placement, settings ) )
                            {
                                validPlacement = false;
                                break;
                            }
                        }
                    }

                    if ( validPlacement )
                    {
                        // Every passing point is kept, so the count is bounded by the lattice size
                        // rather than by MaximumInstances.
                        _placements.Add( placement );
                    }
                }
            }

            return _placements;
        }

        /// <summary>
        /// Rebuilds the cache entry for the cell's Id from its current objects. Objects whose Save
        /// returns null or a null JObject are left out.
        /// </summary>
        void SaveCellObjects( Cell<TCellObject> cell )
        {
            if ( !_cellObjectsDataCache.ContainsKey( cell.Id ) )
            {
                _cellObjectsDataCache.Add( cell.Id, new List<JObject>() );
            }
            IList<JObject> cellObjectsData = _cellObjectsDataCache[cell.Id];
            cellObjectsData.Clear();
            for ( var i = 0; i < cell.Objects.Count; i++ )
            {
                JObject cellObjectData = cell.Objects[i].Save();
                if ( cellObjectData == null || cellObjectData.IsNull() )
                {
                    // Do not store non-saveable 
                    continue;
                }
                cellObjectsData.Add( cellObjectData );
            }
        }

        /// <summary>
        /// Recreates objects from saved records. Each record's Id field selects a prefab through
        /// FindCellObjectPrefab, and records with no matching prefab are skipped. Objects are
        /// instantiated directly, not through _cellObjectCreator.
        /// </summary>
        void LoadCellObjects( Cell<TCellObject> cell, IList<JObject> cellObjectsData )
        {
            Debug.Log( "LOADING CELL " + cell.Id.ToString() );
            cell.Loaded = true;
            for ( var i = 0; i < cellObjectsData.Count; i++ )
            {
                var cellObjectData = cellObjectsData[i];
                var cellObjectPrefabId = cellObjectData.GetField( "Id" ).GetValue<int>();
                var cellObjectPrefab = FindCellObjectPrefab( cellObjectPrefabId );
                if ( cellObjectPrefab != null )
                {
                    var cellObject = Instantiate( cellObjectPrefab );
                    cellObject.transform.parent = cell.ObjectContainer;
                    // The object is subscribed to the cell before SavingUtilities.Load. If loading
                    // fails, the subscription is undone and the object destroyed, so only loaded
                    // objects reach cell.Objects.
                    cellObject.Subscribe( cell );
                    if ( SavingUtilities.Load( cellObject, cellObjectData ) )
                    {
                        cell.Objects.Add( cellObject );
                    }
                    else
                    {
                        cellObject.Unsubscribe( cell );
                        cellObject.Destroy();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first settings prefab whose PrefabId matches, so with duplicate ids the
        /// earliest entry wins. Returns null when none match.
        /// </summary>
        TCellObject FindCellObjectPrefab( int prefabId )
        {
            for ( var i = 0; i < _cellObjectsSettings.Count; i++ )
            {
                var cellObjectSettings = _cellObjectsSettings[i];
                if ( cellObjectSettings.Prefab.PrefabId == prefabId )
                {
                    return cellObjectSettings.Prefab;
                }
            }

            return null;
        }

        public JObject Save()
        {
            return null;
        }

        public void Load( JObject data )
        {

        }
    }
}
