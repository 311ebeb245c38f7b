using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace RENVOTIX
{
    /// <summary>
    /// A growable byte buffer with one write position and one read position. Every number is
    /// little-endian; a string is its UTF-8 byte count (-1 for null) followed by the bytes.
    /// </summary>
    public class COctStream
    {
        private byte[] m_btBuffer = new byte[64];
        private int m_nReadPos = 0;

        public int WritePos { get; private set; } = 0;

        /// <summary>
        /// True once every written byte has been read.
        /// </summary>
        public bool IsEnd => m_nReadPos >= WritePos;

        private Span<byte> _Reserve(int nSize)
        {
            if (WritePos + nSize > m_btBuffer.Length)
                Array.Resize(ref m_btBuffer, Math.Max(m_btBuffer.Length * 2, WritePos + nSize));

            Span<byte> oSpan = m_btBuffer.AsSpan(WritePos, nSize);
            WritePos += nSize;
            return oSpan;
        }

        private ReadOnlySpan<byte> _Take(int nSize)
        {
            if (WritePos - m_nReadPos < nSize)
                throw new EndOfStreamException($"{nSize} bytes wanted, {WritePos - m_nReadPos} left");

            ReadOnlySpan<byte> oSpan = m_btBuffer.AsSpan(m_nReadPos, nSize);
            m_nReadPos += nSize;
            return oSpan;
        }

        public void u08(byte v) { _Reserve(1)[0] = v; }
        public byte u08() { return _Take(1)[0]; }

        public void i16(short v) { BinaryPrimitives.WriteInt16LittleEndian(_Reserve(2), v); }
        public short i16() { return BinaryPrimitives.ReadInt16LittleEndian(_Take(2)); }

        public void u16(ushort v) { BinaryPrimitives.WriteUInt16LittleEndian(_Reserve(2), v); }
        public ushort u16() { return BinaryPrimitives.ReadUInt16LittleEndian(_Take(2)); }

        public void i32(int v) { BinaryPrimitives.WriteInt32LittleEndian(_Reserve(4), v); }
        public int i32() { return BinaryPrimitives.ReadInt32LittleEndian(_Take(4)); }

        public void u32(uint v) { BinaryPrimitives.WriteUInt32LittleEndian(_Reserve(4), v); }
        public uint u32() { return BinaryPrimitives.ReadUInt32LittleEndian(_Take(4)); }

        public void i64(long v) { BinaryPrimitives.WriteInt64LittleEndian(_Reserve(8), v); }
        public long i64() { return BinaryPrimitives.ReadInt64LittleEndian(_Take(8)); }

        public void u64(ulong v) { BinaryPrimitives.WriteUInt64LittleEndian(_Reserve(8), v); }
        public ulong u64() { return BinaryPrimitives.ReadUInt64LittleEndian(_Take(8)); }

        public void f32(float v) { BinaryPrimitives.WriteSingleLittleEndian(_Reserve(4), v); }
        public float f32() { return BinaryPrimitives.ReadSingleLittleEndian(_Take(4)); }

        public void d64(double v) { BinaryPrimitives.WriteDoubleLittleEndian(_Reserve(8), v); }
        public double d64() { return BinaryPrimitives.ReadDoubleLittleEndian(_Take(8)); }

        public void s(string v)
        {
            if (v == null)
            {
                i32(-1);
                return;
            }
            byte[] btBytes = Encoding.UTF8.GetBytes(v);
            i32(btBytes.Length);
            btBytes.CopyTo(_Reserve(btBytes.Length));
        }

        public void s(out string v)
        {
            int nLength = i32();
            v = nLength < 0 ? null : Encoding.UTF8.GetString(_Take(nLength));
        }

        /// <summary>
        /// Writes through the marshal that the marshal manager holds for T.
        /// </summary>
        public void Write<T>(T value)
        {
            CPropertySerializerOctMarshalManager.GetMarshal<T>().Marshal(this, 0, value);
        }

        public void WriteValue<T>(T value)
        {
            Write(value);
        }

        /// <summary>
        /// The object writes its own fields.
        /// </summary>
        public void WriteValue(IOctData oData)
        {
            oData.MarshalAllFields(this);
        }

        public void Read<T>(ref T value)
        {
            CPropertySerializerOctMarshalManager.GetMarshal<T>().Unmarshal(this, 0, ref value);
        }

        /// <summary>
        /// Overwrites four bytes written earlier, at nPos, without moving the write position.
        /// </summary>
        public void SetWriteInt32(int nValue, int nPos)
        {
            BinaryPrimitives.WriteInt32LittleEndian(m_btBuffer.AsSpan(nPos, 4), nValue);
        }

        public void WriteValueEx(Action<COctStream> cbWriter)
        {
            WriteValueEx<COctStream>(cbWriter);
        }

        /// <summary>
        /// Writes a nested stream: its byte count, then the bytes that cbWriter wrote into it.
        /// </summary>
        public void WriteValueEx<T>(Action<T> cbWriter) where T : COctStream, new()
        {
            T oNested = new T();
            cbWriter(oNested);
            i32(oNested.WritePos);
            oNested.m_btBuffer.AsSpan(0, oNested.WritePos).CopyTo(_Reserve(oNested.WritePos));
        }

        /// <summary>
        /// Reads a nested stream into a new T; false, with nothing read, when fewer bytes are left
        /// than its byte count says.
        /// </summary>
        public bool ReadValueEx<T>(ref T oNested) where T : COctStream, new()
        {
            if (WritePos - m_nReadPos < 4)
                return false;

            int nLength = BinaryPrimitives.ReadInt32LittleEndian(m_btBuffer.AsSpan(m_nReadPos, 4));
            if (nLength < 0 || WritePos - m_nReadPos - 4 < nLength)
                return false;

            m_nReadPos += 4;
            oNested = new T();
            _Take(nLength).CopyTo(oNested._Reserve(nLength));
            return true;
        }
    }
}
