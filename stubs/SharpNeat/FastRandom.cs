// Stand-in for SharpNeatLib: FastRandom, a seeded xorshift pseudo-random generator (same seed, same sequence).
using System;

namespace SharpNeatLib.Maths
{
    /// <summary>Marsaglia's xorshift with 128 bits of state (x, y, z, w).</summary>
    public class FastRandom
    {
        private const double IntToUnit = 1.0 / (int.MaxValue + 1.0);
        private const uint SeedY = 842502087, SeedZ = 3579807591, SeedW = 273326509;

        private uint _x, _y, _z, _w;

        /// <summary>Seeded from the clock.</summary>
        public FastRandom() : this(Environment.TickCount)
        {
        }

        public FastRandom(int seed)
        {
            Reinitialise(seed);
        }

        /// <summary>Starts the sequence of that seed again.</summary>
        public void Reinitialise(int seed)
        {
            _x = (uint)seed;
            _y = SeedY;
            _z = SeedZ;
            _w = SeedW;
        }

        private uint NextUInt32()
        {
            uint t = _x ^ (_x << 11);
            _x = _y;
            _y = _z;
            _z = _w;
            _w = (_w ^ (_w >> 19)) ^ (t ^ (t >> 8));
            return _w;
        }

        /// <summary>0 to int.MaxValue - 1.</summary>
        public int Next()
        {
            uint value;
            do
            {
                value = NextUInt32() & 0x7FFFFFFF;
            }
            while (value == 0x7FFFFFFF);
            return (int)value;
        }

        /// <summary>0 to upperBound - 1.</summary>
        public int Next(int upperBound)
        {
            if (upperBound < 0)
                throw new ArgumentOutOfRangeException(nameof(upperBound), upperBound, "upperBound must be >= 0");
            return (int)(IntToUnit * (int)(NextUInt32() & 0x7FFFFFFF) * upperBound);
        }

        /// <summary>lowerBound to upperBound - 1.</summary>
        public int Next(int lowerBound, int upperBound)
        {
            if (lowerBound > upperBound)
                throw new ArgumentOutOfRangeException(nameof(upperBound), upperBound, "upperBound must be >= lowerBound");
            long range = (long)upperBound - lowerBound;
            return (int)(lowerBound + (long)(IntToUnit * (int)(NextUInt32() & 0x7FFFFFFF) * range));
        }

        /// <summary>0.0 up to but not including 1.0.</summary>
        public double NextDouble()
        {
            return IntToUnit * (int)(NextUInt32() & 0x7FFFFFFF);
        }
    }
}
