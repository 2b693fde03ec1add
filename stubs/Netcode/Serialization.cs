// Stand-in for Unity Netcode for GameObjects (Unity.Netcode) serialization and Unity.Collections: FastBufferWriter and
// FastBufferReader really write and read bytes (unmanaged values as their memory, strings and FixedString64Bytes as a
// length and UTF-8, the same for both); BufferSerializer hands INetworkSerializable structs the reader or the writer.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Unity.Collections;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp,
    }

    public struct FixedString64Bytes
    {
        public const int UTF8MaxLengthInBytes = 61;
        readonly string value;

        // Longer text is cut to the bytes that fit, on a character boundary.
        public FixedString64Bytes(string source)
        {
            string s = source ?? "";
            while (Encoding.UTF8.GetByteCount(s) > UTF8MaxLengthInBytes)
            {
                s = s.Substring(0, s.Length - (char.IsLowSurrogate(s[s.Length - 1]) ? 2 : 1));
            }
            value = s;
        }

        public static implicit operator FixedString64Bytes(string s) => new FixedString64Bytes(s);

        public override string ToString() => value ?? "";
    }
}

namespace Unity.Netcode
{
    /// <summary>
    /// Declares no members here. The library's interface requires NetworkSerialize taking a
    /// BufferSerializer, so here implementers are not held to that method.
    /// </summary>
    public interface INetworkSerializable
    {
    }

    public interface IReaderWriter
    {
        bool IsReader { get; }
        FastBufferReader GetFastBufferReader();
        FastBufferWriter GetFastBufferWriter();
        void SerializeValue<T>(ref T value) where T : unmanaged;
    }

    public struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        readonly TReaderWriter impl;

        public bool IsReader => impl.IsReader;
        public FastBufferReader GetFastBufferReader() => impl.GetFastBufferReader();
        public FastBufferWriter GetFastBufferWriter() => impl.GetFastBufferWriter();
        public void SerializeValue<T>(ref T value) where T : unmanaged => impl.SerializeValue(ref value);
    }

    public sealed class FastBufferWriter
    {
        byte[] buffer;
        readonly int maxSize;

        // Grows from size up to maxSize (no growth when maxSize is below size); writing past it throws.
        public FastBufferWriter(int size, Allocator allocator, int maxSize = -1)
        {
            buffer = new byte[size];
            this.maxSize = Math.Max(size, maxSize);
        }

        public int Length { get; private set; }

        public byte[] ToArray() => buffer.AsSpan(0, Length).ToArray();

        void Write(ReadOnlySpan<byte> bytes)
        {
            if (Length + bytes.Length > maxSize)
            {
                throw new OverflowException("Writing past the end of the buffer");
            }
            if (Length + bytes.Length > buffer.Length)
            {
                Array.Resize(ref buffer, Math.Min(maxSize, Math.Max(buffer.Length * 2, Length + bytes.Length)));
            }
            bytes.CopyTo(buffer.AsSpan(Length));
            Length += bytes.Length;
        }

        public void WriteValueSafe<T>(in T value) where T : unmanaged => Write(MemoryMarshal.AsBytes(new ReadOnlySpan<T>(in value)));

        public void WriteValueSafe(in FixedString64Bytes value) => WriteValueSafe(value.ToString());

        /// <summary>
        /// Writes an int byte count followed by UTF-8 bytes. The library writes the character count
        /// followed by UTF-16 characters, or one byte each when asked, so the byte layouts differ.
        /// </summary>
        public void WriteValueSafe(string s)
        {
            byte[] text = Encoding.UTF8.GetBytes(s ?? "");
            WriteValueSafe(text.Length);
            Write(text);
        }
    }

    public sealed class FastBufferReader
    {
        readonly byte[] buffer;
        int position;

        public FastBufferReader(FastBufferWriter writer, Allocator allocator) : this(writer.ToArray(), allocator) { }

        public FastBufferReader(byte[] buffer, Allocator allocator)
        {
            this.buffer = (byte[])buffer.Clone();
        }

        ReadOnlySpan<byte> Read(int count)
        {
            if (position + count > buffer.Length)
            {
                throw new OverflowException("Reading past the end of the buffer");
            }
            position += count;
            return new ReadOnlySpan<byte>(buffer, position - count, count);
        }

        public void ReadValueSafe<T>(out T value) where T : unmanaged
        {
            value = MemoryMarshal.Read<T>(Read(Unsafe.SizeOf<T>()));
        }

        public void ReadValueSafe(out FixedString64Bytes value)
        {
            ReadValueSafe(out string s);
            value = new FixedString64Bytes(s);
        }

        public void ReadValueSafe(out string s)
        {
            ReadValueSafe(out int length);
            s = Encoding.UTF8.GetString(Read(length));
        }
    }
}
