// Stand-in for UdpKit (Photon Bolt's transport): packets, sessions, end points, channels and the immutable map. Nothing goes over a network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UdpKit
{
    /// <summary>A bit-packed byte buffer: values are written and read back in the same order.</summary>
    public class UdpPacket
    {
        private byte[] _data;
        private int _ptr;      // position in bits
        private int _length;   // written length in bits

        public UdpPacket(byte[] data)
        {
            _data = data ?? new byte[0];
            _length = _data.Length * 8;
        }

        public byte[] Data => _data;
        public int Position { get => _ptr; set => _ptr = value; }
        public int Size { get => (_length + 7) / 8; set => _length = value * 8; }

        /// <summary>Starts writing from the beginning of an empty buffer.</summary>
        public static UdpPacket ForWriting(int capacity = 1024)
        {
            var p = new UdpPacket(new byte[capacity]);
            p._length = 0;
            return p;
        }

        /// <summary>The bytes written so far.</summary>
        public byte[] ToArray()
        {
            var result = new byte[(_ptr + 7) / 8];
            Array.Copy(_data, result, result.Length);
            return result;
        }

        private void Grow(int bits)
        {
            int needed = (_ptr + bits + 7) / 8;
            if (needed > _data.Length)
            {
                Array.Resize(ref _data, Math.Max(needed, _data.Length * 2));
            }
        }

        private void WriteBits(ulong value, int bits)
        {
            Grow(bits);
            for (int i = 0; i < bits; i++)
            {
                int bit = _ptr + i;
                byte mask = (byte)(1 << (bit & 7));
                if (((value >> i) & 1UL) != 0) _data[bit >> 3] |= mask;
                else _data[bit >> 3] &= (byte)~mask;
            }
            _ptr += bits;
            if (_ptr > _length) _length = _ptr;
        }

        private ulong ReadBits(int bits)
        {
            if (_ptr + bits > _data.Length * 8)
            {
                throw new IndexOutOfRangeException("UdpPacket: read past the end of the packet");
            }
            ulong value = 0;
            for (int i = 0; i < bits; i++)
            {
                int bit = _ptr + i;
                if ((_data[bit >> 3] & (1 << (bit & 7))) != 0) value |= 1UL << i;
            }
            _ptr += bits;
            return value;
        }

        public bool WriteBool(bool value) { WriteBits(value ? 1UL : 0UL, 1); return value; }
        public bool ReadBool() => ReadBits(1) != 0;

        public void WriteByte(byte value) => WriteBits(value, 8);
        public void WriteByte(byte value, int bits) => WriteBits(value, bits);
        public byte ReadByte() => (byte)ReadBits(8);
        public byte ReadByte(int bits) => (byte)ReadBits(bits);

        public void WriteShort(short value) => WriteBits((ushort)value, 16);
        public short ReadShort() => (short)(ushort)ReadBits(16);
        public void WriteUShort(ushort value) => WriteBits(value, 16);
        public ushort ReadUShort() => (ushort)ReadBits(16);

        public void WriteInt(int value) => WriteBits((uint)value, 32);
        public int ReadInt() => (int)(uint)ReadBits(32);
        public void WriteUInt(uint value) => WriteBits(value, 32);
        public uint ReadUInt() => (uint)ReadBits(32);

        public void WriteULong(ulong value) => WriteBits(value, 64);
        public ulong ReadULong() => ReadBits(64);

        public void WriteFloat(float value) => WriteBits((uint)BitConverter.SingleToInt32Bits(value), 32);
        public float ReadFloat() => BitConverter.Int32BitsToSingle((int)(uint)ReadBits(32));

        public void WriteByteArray(byte[] value)
        {
            WriteInt(value?.Length ?? -1);
            if (value != null) foreach (byte b in value) WriteByte(b);
        }

        public byte[] ReadByteArray()
        {
            int length = ReadInt();
            if (length < 0) return null;
            var result = new byte[length];
            for (int i = 0; i < length; i++) result[i] = ReadByte();
            return result;
        }

        public void WriteByteArray(byte[] value, int offset, int length)
        {
            for (int i = 0; i < length; i++) WriteByte(value[offset + i]);
        }

        public void ReadByteArray(byte[] buffer, int offset, int length)
        {
            for (int i = 0; i < length; i++) buffer[offset + i] = ReadByte();
        }

        /// <summary>A null string is written as a false flag; otherwise UTF-8 bytes with their length.</summary>
        public void WriteString(string value)
        {
            if (WriteBool(value != null))
            {
                WriteByteArray(Encoding.UTF8.GetBytes(value));
            }
        }

        public string ReadString()
        {
            if (!ReadBool()) return null;
            return Encoding.UTF8.GetString(ReadByteArray());
        }

        public void WriteGuid(Guid value) => WriteByteArray(value.ToByteArray(), 0, 16);

        public Guid ReadGuid()
        {
            var bytes = new byte[16];
            ReadByteArray(bytes, 0, 16);
            return new Guid(bytes);
        }
    }

    public enum UdpSessionSource
    {
        None,
        Photon,
        Lan
    }

    public enum UdpSessionError
    {
        Ok,
        Error,
        Full,
        Timeout,
        NotFound
    }

    public enum UdpConnectionDisconnectReason
    {
        Unknown,
        Timeout,
        Error,
        Disconnected,
        Authentication
    }

    public enum UdpChannelMode
    {
        Unreliable,
        Reliable
    }

    /// <summary>A named stream channel.</summary>
    public struct UdpChannelName : IEquatable<UdpChannelName>
    {
        public readonly int Id;
        public readonly string Name;

        public UdpChannelName(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public bool Equals(UdpChannelName other) => Id == other.Id;
        public override bool Equals(object obj) => obj is UdpChannelName other && Equals(other);
        public override int GetHashCode() => Id;
        public override string ToString() => $"[UdpChannelName {Id} {Name}]";
    }

    /// <summary>The bytes of one stream sent on a channel.</summary>
    public class UdpStreamData
    {
        public UdpChannelName Channel;
        public byte[] Data;
    }

    public struct UdpEndPoint : IEquatable<UdpEndPoint>
    {
        public readonly uint Address;
        public readonly ushort Port;

        public UdpEndPoint(uint address, ushort port)
        {
            Address = address;
            Port = port;
        }

        public static readonly UdpEndPoint Any = new UdpEndPoint(0, 0);

        public bool Equals(UdpEndPoint other) => Address == other.Address && Port == other.Port;
        public override bool Equals(object obj) => obj is UdpEndPoint other && Equals(other);
        public override int GetHashCode() => (int)Address ^ Port;
        public override string ToString() => $"[EndPoint {Address}:{Port}]";
    }

    /// <summary>A session (room) as matchmaking lists it.</summary>
    public class UdpSession
    {
        public Guid Id { get; internal set; }
        public string HostName { get; internal set; }
        public UdpSessionSource Source { get; internal set; }

        /// <summary>The token the host published with the session, as bytes.</summary>
        public byte[] HostData { get; internal set; }

        /// <summary>The token object as the host created or last updated it.</summary>
        public object HostObject { get; internal set; }

        public UdpSession(Guid id, string hostName, UdpSessionSource source)
        {
            Id = id;
            HostName = hostName;
            Source = source;
        }

        public override string ToString() => $"[UdpSession {Id} {HostName}]";
    }

    /// <summary>Immutable map: Add returns a new map and leaves this one as it was.</summary>
    public class Map<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> _items;

        public Map()
        {
            _items = new Dictionary<TKey, TValue>();
        }

        private Map(Dictionary<TKey, TValue> items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        public bool TryFind(TKey key, out TValue value) => _items.TryGetValue(key, out value);

        public Map<TKey, TValue> Add(TKey key, TValue value)
        {
            var copy = new Dictionary<TKey, TValue>(_items);
            copy[key] = value;
            return new Map<TKey, TValue>(copy);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Base of the transport platforms that BoltLauncher.SetUdpPlatform takes.</summary>
    public abstract class UdpPlatform
    {
    }
}
