using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Prinelix
{
    [Serializable]
    public class FlockSettings
    {
        public const int MAX_FLOCK_COUNT = 100;

        public BoundsType BoundsType;

        [Range(1, MAX_FLOCK_COUNT)]
        public int FlockCount = 1;

        public float BoundsRadius = 1f;

        public int SimulationCells = 1;
        public int SimulationTimestep = 10;

        public float MaxSpeed = 2f;
        public float MaxSteer = 0.03f;

        public float AvoidanceDistance = 0.2f;
        public float AllignmentDistance = 0.35f;
        public float CohesionDistance = 1f;

        [Range(0f, 1f)]public float AvoidanceWeight = 1f;
        [Range(0f, 1f)]public float AllignmentWeight = 0.5f;
        [Range(0f, 1f)]public float CohesionWeight = 0.1f;
        [Range(0f, 1f)]public float BoundsWeight = 1f;
    }

    /// <summary>
    /// Uniform grid of cells over the flock's bounds, used to limit neighbour searches.
    /// </summary>
    public class BoidFlock
    {
        #region Members
        private readonly List<Boid> _boids = new List<Boid>();
        private readonly List<Boid> _tempCellBoids = new List<Boid>();

        private readonly int _cellCount;
        private readonly float _cellWidth;
        private readonly List<Boid>[] _cells;
        #endregion


        public IList<Boid> Boids => _boids;

        public BoidFlock(float boundsSize, int cells)
        {
            _cellCount = cells;
            // Cell width is the bounds size over the cell count, for example 10 over 5 gives 2.
            _cellWidth = boundsSize / _cellCount;

            _cells = new List<Boid>[_cellCount * _cellCount];
            for (int i = 0; i < _cellCount; i++)
            {
                for (int j = 0; j < _cellCount; j++)
                {
                    _cells[j * _cellCount + i] = new List<Boid>();
                }
            }
        }

        #region Neighbors
        /// <summary>
        /// Positions outside the grid clamp to the edge cells, so boids beyond the bounds still
        /// land in a cell.
        /// </summary>
        private IList<Boid> FindCellContaining(float posX, float posY)
        {
            // Around position index...
            var indexX = Mathf.FloorToInt(posX / _cellWidth);
            var indexY = Mathf.FloorToInt(posY / _cellWidth);

            // Clamp indexes so they don't extend past the range
            // of our array...
            if (indexX < 0) indexX = 0;
            if (indexY < 0) indexY = 0;

            if (indexX >= _cellCount) indexX = (_cellCount - 1);
            if (indexY >= _cellCount) indexY = (_cellCount - 1);

            // Grid lookup uses the boid's x and y coordinates only.
            return _cells[indexY * _cellCount + indexX];
        }

        private IList<Boid> FindNeighbourCells(float posX, float posY)
        {
            return FindCellContaining(posX, posY);
        }


        /// <summary>
        /// Ranges below one cell width search only the boid's own cell; larger ranges search a
        /// square of cells around it.
        /// </summary>
        public IList<Boid> FindNeighborsNear(float posX, float posY, float influenceRange)
        {
            // If its 0, find our cell only...
            if (influenceRange == 0)
                return FindCellContaining(posX, posY);

            // If its less than a cell's width, then find our cell...
            if (influenceRange < _cellWidth)
                return FindNeighbourCells(posX, posY);

            // Else, we gotta scan our grid a bit more...
            var indexLimit = Mathf.CeilToInt(influenceRange / _cellWidth);

            // Search multiple cells...
            return FindExtended(posX, posY, indexLimit);
        }

        /// <summary>
        /// Returns a shared list that the next call clears, so callers must finish with it before
        /// searching again.
        /// </summary>
        private IList<Boid> FindExtended(float posX, float posY, int index)
        {
            // Around position index...
            var indexX = Mathf.FloorToInt(posX / _cellWidth);
            var indexY = Mathf.FloorToInt(posY / _cellWidth);

            // Clamp indexes so they don't extend past the range
            // of our array...
            if (indexX < 0) indexX = 0;
            if (indexY < 0) indexY = 0;

            if (indexX >= _cellCount) indexX = (_cellCount - 1);
            if (indexY >= _cellCount) indexY = (_cellCount - 1);

            // Expand our 'x' cells...
            _tempCellBoids.Clear();

            for (int x = (indexX-index); x <= (indexX+index); x++)
            {
                // Is the cell boundary ourside of our index space? if so, continue
                // to the nect cell...
                if ((x < 0) || (x >= _cellCount)) continue;


                // Expand our 'y' cells...
                for (int y = (indexY-index); y <= (indexY+index); y++)
                {
                    // Is the cell boundary ourside of our index space? if so, continue
                    // to the nect cell...
                    if ((y < 0) || (y >= _cellCount)) continue;

                    // Get the corresponding cell...
                    var cell = _cells[y * _cellCount + x];

                    // Add all boids in that cell to our list...
                    _tempCellBoids.AddRange(cell);
                }
            }

            // Return our cells...
            return _tempCellBoids;
        }
        #endregion

        /// <summary>
        /// Call after boids move, so cell membership matches their current positions.
        /// </summary>
        public void Rebuild()
        {
            // For each cell in our cells array, clear
            // its flock content...
            for (int i = 0; i < _cells.Length; i++)
            {
                _cells[i].Clear();
            }


            // For each flock...
            for (int i = 0; i < _boids.Count; i++)
            {
                // Find the cell in our simulation grid...
                var flock = _boids[i];
                var cell = FindCellContaining(flock.Position.x, flock.Position.y);

                // Add it to the cell...
                cell.Add(flock);
            }
        }
    }
}
