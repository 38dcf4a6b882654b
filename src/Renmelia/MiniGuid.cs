/*
 * Packs an eight-byte identifier into a value type that can be built from a Guid, a 64-bit number,
 * two 32-bit halves or single bytes, and read back as a ulong, two ints or a Guid-style string. In
 * every numeric form _d0 is the least significant byte, so each numeric constructor and its
 * matching To method are exact inverses. Static helpers derive ids from a world position and
 * prefab id, from rotating another id, or from adding a player id to a fixed prefix.
 */
using System;
using System.Globalization;
using Prinelix;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Renmelia
{
    public struct MiniGuid : IEquatable<MiniGuid>
    {
        /// <summary>
        /// Bytes _d0 to _d7 run from least to most significant in ToUlong, ToIntLow and ToIntHigh;
        /// all zero is the default value that IsDefault tests for.
        /// </summary>
        public byte _d0;

        public byte _d1;

        public byte _d2;

        public byte _d3;

        public byte _d4;

        public byte _d5;

        public byte _d6;

        public byte _d7;

        public MiniGuid(System.Guid value)
        {
            // Only the first eight of the sixteen bytes are kept; in the Guid byte layout these
            // are the first three dash-separated groups, so ToString later shows those groups
            // unchanged followed by zeros.
            byte[] array = value.ToByteArray();
            this._d0 = array[0];
            this._d1 = array[1];
            this._d2 = array[2];
            this._d3 = array[3];
            this._d4 = array[4];
            this._d5 = array[5];
            this._d6 = array[6];
            this._d7 = array[7];
        }

        public MiniGuid(ulong value)
        {
            // Little-endian split: for 0x0102 this gives _d0 = 0x02, _d1 = 0x01 and zero in the
            // rest, which ToUlong reassembles exactly.
            this._d0 = (byte)(value & 0xFF);
            this._d1 = (byte)((value >> 8) & 0xFF);
            this._d2 = (byte)((value >> 16) & 0xFF);
            this._d3 = (byte)((value >> 24) & 0xFF);
            this._d4 = (byte)((value >> 32) & 0xFF);
            this._d5 = (byte)((value >> 40) & 0xFF);
            this._d6 = (byte)((value >> 48) & 0xFF);
            this._d7 = (byte)((value >> 56) & 0xFF);
        }

        public MiniGuid(Int32 low, Int32 high)
        {
            this._d0 = (byte)(low & 0xFF);
            this._d1 = (byte)((low >> 8) & 0xFF);
            this._d2 = (byte)((low >> 16) & 0xFF);
            this._d3 = (byte)((low >> 24) & 0xFF);

            this._d4 = (byte)(high & 0xFF);
            this._d5 = (byte)((high >> 8) & 0xFF);
            this._d6 = (byte)((high >> 16) & 0xFF);
            this._d7 = (byte)((high >> 24) & 0xFF);

        }

        public MiniGuid(byte d0, byte d1, byte d2, byte d3, byte d4, byte d5, byte d6, byte d7)
        {
            this._d0 = d0;
            this._d1 = d1;
            this._d2 = d2;
            this._d3 = d3;
            this._d4 = d4;
            this._d5 = d5;
            this._d6 = d6;
            this._d7 = d7;
        }

        public bool IsDefault()
        {
            return this.Equals(default(MiniGuid));
        }

        public bool Equals(MiniGuid other)
        {
            return this._d0 == other._d0 && this._d1 == other._d1 && this._d2 == other._d2 &&
                   this._d3 == other._d3 && this._d4 == other._d4 && this._d5 == other._d5 &&
                   this._d6 == other._d6 && this._d7 == other._d7;
        }

        public override string ToString()
        {
            // Pads the eight bytes with eight zeros to make a full Guid, so the text has the
            // standard 36-character shape that IsMiniGuid accepts, with the last two groups all
            // zero.
            return new System.Guid(new byte[]
            {
                this._d0, this._d1, this._d2, this._d3, this._d4, this._d5, this._d6, this._d7,
                0, 0, 0, 0, 0, 0, 0, 0
            }).ToString();
        }

        public ulong ToUlong()
        {
            return ((ulong)this._d0) |
                   ((ulong)this._d1) << 8 |
                   ((ulong)this._d2) << 16 |
                   ((ulong)this._d3) << 24 |
                   ((ulong)this._d4) << 32 |
                   ((ulong)this._d5) << 40 |
                   ((ulong)this._d6) << 48 |
                   ((ulong)this._d7) << 56;
        }

        public Int32 ToIntLow()
        {
            return (int)(((ulong)this._d0) |
                         ((ulong)this._d1 << 8) |
                         ((ulong)this._d2 << 16) |
                         ((ulong)this._d3 << 24));
        }

        public Int32 ToIntHigh()
        {
            return (int)(((ulong)this._d4) |
                         ((ulong)this._d5 << 8) |
                         ((ulong)this._d6 << 16) |
                         ((ulong)this._d7 << 24));
        }

        private static int[] _wordLengths = new int[]
        {
            8, 4, 4, 4, 12
        };

        /// <summary>
        /// Checks shape only: 36 characters split by dashes into five hex groups of 8, 4, 4, 4 and
        /// 12 digits; it does not require the trailing zeros that ToString writes.
        /// </summary>
        public static bool IsMiniGuid(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;

            if (value.Length != 36) return false;

            var parts = value.Split('-');
            if (parts.Length != 5) return false;

            for (int i = 0; i < 5; i++)
            {
                if (parts[i].Length != _wordLengths[i]) return false;
                if (!long.TryParse(parts[i], NumberStyles.HexNumber, Prinelix.Serialization.Json.ExtensionMethods.EnglishCulture, out var _))
                {
                    return false;
                }
            }

            return true;
        }

        public static MiniGuid New()
        {
            return new MiniGuid(Guid.NewGuid());
        }

        /// <summary>
        /// Layout: bytes 0-1 are the low 16 bits of prefabId, bytes 2-5 the first four bytes of the
        /// position hash, bytes 6-7 the variation, low byte first; the same inputs give the same
        /// id.
        /// </summary>
        public static MiniGuid NewFrom(Vector3 position, UInt32 prefabId,
            ushort variation = 48879)
        {
            var b0 = (byte)(prefabId & 0xFF);
            var b1 = (byte)((prefabId >> 8) & 0xFF);

            var bytes = BitConverter.GetBytes(position.Hash());

            return new MiniGuid(b0, b1, bytes[0], bytes[1], bytes[2], bytes[3],
                (byte)(variation & 0xFF), (byte)((variation >> 8) & 0xFF));
        }

        public static MiniGuid NewFrom(MiniGuid other, int shift = 1)
        {
            var value = other.ToUlong();

            // Rotates the 64 bits left by shift; with shift 1, 0x8000000000000001 becomes
            // 0x0000000000000003 because the top bit wraps to the bottom.
            value = (value << shift) | (value >> (64 - shift));

            return new MiniGuid(value);
        }

        public static MiniGuid VEHICLE_LIFERAFT_STORAGE = new MiniGuid(14627333964952502273);

        public static MiniGuid MISSIONSHIP_STORAGE = new MiniGuid(14627333964952502274);

        public static MiniGuid PADDLE_RAFT = new MiniGuid(14627333964952502275);

        public static MiniGuid LIFERAFT = new MiniGuid(14627333964952502276);

        public static MiniGuid INTERACTIVE_AIRCRAFT = new MiniGuid(11622747163053785089);

        public static MiniGuid INTERACTIVE_AIRCRAFT_COCKPIT = new MiniGuid(11622747163053785090);

        public static MiniGuid INTERACTIVE_AIRCRAFT_VFX = new MiniGuid(11622747163053785091);

        public static MiniGuid INTERACTIVE_AIRCRAFT_DOOR = new MiniGuid(11622747163053785092);

        private const ulong _PLAYER_STORAGE_PREFIX = 16045690981097406464;

        private const ulong _PLAYER_RAGDOLL_PREFIX = 16045690709955428015;

        public static MiniGuid PLAYER_STORAGE(IPlayer player)
        {
            // Each player id is added to a fixed prefix, so every player gets its own id in that
            // range; PLAYER_ID_FROM_RAGDOLL subtracts the ragdoll prefix, turning the id for
            // player 3 back into 3.
            return new MiniGuid(_PLAYER_STORAGE_PREFIX + (ulong)player.Id);
        }

        public static MiniGuid PLAYER_RAGDOLL(IPlayer player)
        {
            return new MiniGuid(_PLAYER_RAGDOLL_PREFIX + (ulong)player.Id);
        }

        public static int PLAYER_ID_FROM_RAGDOLL(MiniGuid refId)
        {
            return (int)(refId.ToUlong() - _PLAYER_RAGDOLL_PREFIX);
        }

        public static uint CONTAINER_PREFAB_ID_PLACE_HOLDER = 1044942;

        public static MiniGuid AIRCRAFT_STATION(Vector3 pos)
        {
            // UInt32.MaxValue makes the first two bytes 0xFF, so station ids differ in those bytes
            // from ids built with prefab ids whose low 16 bits differ.
            return NewFrom(pos, UInt32.MaxValue);
        }
    }
}
