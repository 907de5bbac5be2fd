/*
 * Holds a fixed-capacity byte array used as a receive and send queue. Bytes are appended at Size,
 * the unconsumed region runs from Position to Size, and the typed readers move a separate read
 * cursor. A parser calls StartRead to put the read cursor at Position and reads fields. Skip then
 * moves Position past what it accepted, and Flush or ReadFlush shifts the remaining bytes to index
 * 0 so capacity is reclaimed. Multi-byte values go through BitConverter, so their byte order is
 * the machine's own.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Game.GameBundle.Network
{
	public sealed class DataBuffer
	{
		/// <summary>
		/// Backing store; its length equals mMax after the constructor and after Resize.
		/// </summary>
		private byte[] mBuffer;
		
		/// <summary>
		/// Start of the bytes not yet consumed; the Position setter, Skip and Flush keep it within
		/// 0..mSize.
		/// </summary>
		private int mPosition;
		
		/// <summary>
		/// End of valid data; every Write method appends here and then advances it.
		/// </summary>
		private int mSize;
		
		private int mMax;

		/// <summary>
		/// Cursor for the Read methods; StartRead copies mPosition into it, so reads can run ahead
		/// of mPosition without consuming anything.
		/// </summary>
		private int mReadPosition;
		
		public DataBuffer(int size)
		{
			mMax = size;
			mBuffer = new byte[size];
			mSize = mPosition = 0;
			mReadPosition = 0;
		}
		
		public static string GetString(byte[] bytes)
		{
			// Decodes up to the first zero byte; if bytes holds no zero, IndexOf returns -1 and
			// GetString throws ArgumentOutOfRangeException.
			return Encoding.UTF8.GetString(bytes, 0, Array.IndexOf<byte>(bytes, 0));
		}
		
		public byte[] Buffer
		{
			get { return mBuffer; }
		}
		
		public int Position
		{
			get { return mPosition; }
			// Clamps into 0..Size; with Size 10, setting 15 gives 10 and setting -3 gives 0.
			set { mPosition = value > mSize ? mSize : value < 0 ? 0 : value; }
		}
		
		public int Max
		{
			get { return mMax; }
		}
		
		public int Size
		{
			get { return mSize; }
			// Clamps first to Max, then to at least Position; with Max 64 and Position 8, setting
			// 100 gives 64 and setting 3 gives 8.
			set { mSize = value > mMax ? mMax : value < mPosition ? mPosition : value; }
		}
		
		public int Free
		{
			get { return mMax - mSize; }
		}
		
		public int Length
		{
			// Bytes waiting between Position and Size; PacketManager tests this count before each
			// parse.
			get { return mSize - mPosition; }
		}
		
		public int ReadLength
		{
			get { return mSize - mReadPosition; }
		}
		
		public void Skip(int length)
		{
			// Moves only the consumed mark; a length past the end stops at Size, which discards
			// everything.
			mPosition += length;
			if (mPosition > mSize) mPosition = mSize;
		}
		
		public void Clear()
		{
			mPosition = mReadPosition = mSize = 0;
		}

		public void Resize(int size)
		{
			// Array.Resize keeps the first min(old, new) bytes; only Size is clamped to the new
			// capacity.
			Array.Resize(ref mBuffer, size);
			mMax = size;
			if (mSize > size)
				mSize = size;
		}
		
		public void Flush()
		{
			// When everything is consumed, both marks reset and the whole array is zeroed, not
			// just its used part.
			if (mPosition >= mSize)
			{
				mPosition = mSize = 0;
				for (int i = 0; i < mBuffer.Length; i++)
					mBuffer[i] = 0;
			}
			else if (mPosition > 0)
			{
				// Otherwise the tail moves to the front: Position 5 and Size 12 leave 7 bytes at
				// 0..6 with Size 7. The read cursor is not adjusted.
				mSize -= mPosition;
				Array.Copy(mBuffer, mPosition, mBuffer, 0, mSize);
				mPosition = 0;
			}
		}
		
		public void ReadFlush()
		{
			// Same compaction as Flush, but it is keyed on the read cursor, all three marks reset,
			// and the array is not zeroed.
			if (mReadPosition >= mSize)
			{
				mReadPosition = mPosition = mSize = 0;
			}
			else if (mReadPosition > 0)
			{
				mSize -= mReadPosition;
				Array.Copy(mBuffer, mReadPosition, mBuffer, 0, mSize);
				mReadPosition = mPosition = 0;
			}
		}

		public byte[] Read()
		{
			// Returns a copy of the unconsumed bytes without moving any mark.
			byte[] buffer = new byte[Length];
			Array.Copy(mBuffer, mPosition, buffer, 0, buffer.Length);
			return buffer;
		}
		
		/// <summary>
		/// Appends at Size and grows Size.
		/// Input longer than Free is silently truncated.
		/// </summary>
		public void Write(byte[] buffer)
		{
			int free = Free;
			int length = buffer.Length > free ? free : buffer.Length;
			Array.Copy(buffer, 0, mBuffer, mSize, length);
			mSize += length;
		}

		public void StartRead()
		{
			mReadPosition = mPosition;
		}

		public int ReadPosition
		{
			get { return mReadPosition; }
			set { mReadPosition = value > mSize ? mSize : value < 0 ? 0 : value; }
		}

		/// <summary>
		/// This reader and the fixed-size readers below skip CheckReadable, so only the array's
		/// bounds stop them. The cursor advances before the conversion runs, so a conversion that
		/// throws still leaves it moved.
		/// </summary>
		public byte ReadByte()
		{
			int position = mReadPosition;
			++mReadPosition;
			return mBuffer[position];
		}
		
		private void CheckReadable(int position, int length)
		{
			// Written as length > mSize - position so that position + length cannot overflow; with
			// Size 10, position 6 and length 5, the test 5 > 4 throws.
			if (position < 0 || length < 0 || length > mSize - position)
				throw new ArgumentOutOfRangeException("length");
		}
		
		public byte[] ReadBytes(int length)
		{
			CheckReadable(mReadPosition, length);
			byte[] buffer = new byte[length];
			Array.Copy(mBuffer, mReadPosition, buffer, 0, length);
			mReadPosition += length;
			return buffer;
		}
		
		public char ReadChar()
		{
			int position = mReadPosition;
			mReadPosition += 2;
			return BitConverter.ToChar(mBuffer, position);
		}
		
		public bool ReadBool()
		{
			int position = mReadPosition;
			++mReadPosition;
			return BitConverter.ToBoolean(mBuffer, position);
		}
		
		public double ReadDouble()
		{
			int position = mReadPosition;
			mReadPosition += 8;
			return BitConverter.ToDouble(mBuffer, position);
		}
		
		public short ReadInt16()
		{
			int position = mReadPosition;
			mReadPosition += 2;
			return BitConverter.ToInt16(mBuffer, position);
		}
		
		public int ReadInt32()
		{
			int position = mReadPosition;
			mReadPosition += 4;
			return BitConverter.ToInt32(mBuffer, position);
		}
		
		public long ReadInt64()
		{
			int position = mReadPosition;
			mReadPosition += 8;
			return BitConverter.ToInt64(mBuffer, position);
		}
		
		public ushort ReadUInt16()
		{
			int position = mReadPosition;
			mReadPosition += 2;
			return BitConverter.ToUInt16(mBuffer, position);
		}
		
		public uint ReadUInt32()
		{
			int position = mReadPosition;
			mReadPosition += 4;
			return BitConverter.ToUInt32(mBuffer, position);
		}
		
		public ulong ReadUInt64()
		{
			int position = mReadPosition;
			mReadPosition += 8;
			return BitConverter.ToUInt64(mBuffer, position);
		}
		
		public float ReadFloat()
		{
			int position = mReadPosition;
			mReadPosition += 4;
			return BitConverter.ToSingle(mBuffer, position);
		}
		
		public string ReadUTF8Bytes(int bytes)
		{
			int position = mReadPosition;
			CheckReadable(position, bytes);
			// Always consumes bytes, but decodes only up to the first zero inside them; bytes 8
			// holding "abc" and five zeros returns "abc" and moves the cursor by 8.
			int end = position + bytes;
			mReadPosition += bytes;
			int i = position;
			for (; i < end; i++)
			{
				if (mBuffer[i] == 0) break;
			}
			return Encoding.UTF8.GetString(mBuffer, position, i - position);
		}
		
		public string ReadUTF8ByteLength()
		{
			// The length prefix is a single byte, so strings of up to 255 bytes.
			return ReadUTF8Bytes(ReadByte());
		}
		
		public string ReadUTF8ShortLength()
		{
			// The prefix is a signed 16-bit value; a negative one fails CheckReadable.
			return ReadUTF8Bytes(ReadInt16());
		}
		
		public T ReadStructure<T>() where T : struct
		{
			return ReadStructure<T>(mReadPosition, 0);
		}
		
		public T ReadStructure<T>(int length) where T : struct
		{
			return ReadStructure<T>(mReadPosition, length);
		}
		
		public T ReadStructure<T>(int position, int length) where T : struct
		{
			// Length 0 means the full marshalled size. A shorter length leaves the rest of bytes
			// zero, so the trailing fields read as zero. The read cursor advances by length even
			// when an explicit position was given.
			int size = Marshal.SizeOf(typeof(T));
			byte[] bytes = new byte[size];
			IntPtr ptr = Marshal.AllocHGlobal(size);
			if (length == 0) length = size;
			if (length > size)
				throw new ArgumentOutOfRangeException("length");
			CheckReadable(position, length);
			Array.Copy(mBuffer, position, bytes, 0, length);
			Marshal.Copy(bytes, 0, ptr, size);
			T result = (T)Marshal.PtrToStructure(ptr, typeof(T));
			Marshal.FreeHGlobal(ptr);
			mReadPosition += length;
			return result;
		}
		
		/// <summary>
		/// These writers, unlike Write, have no Free check. Past the array end, Array.Copy throws
		/// before mSize changes, and WriteByte throws IndexOutOfRangeException.
		/// </summary>
		public void WriteByte(byte value)
		{
			mBuffer[mSize] = value;
			++mSize;
		}
		
		public void WriteBytes(byte[] value)
		{
			Array.Copy(value, 0, mBuffer, mSize, value.Length);
			mSize += value.Length;
		}
		
		public void WriteBytes(byte[] value, int offset, int length)
		{
			Array.Copy(value, offset, mBuffer, mSize, length);
			mSize += length;
		}
		
		public void WriteChar(char value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteBool(bool value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteDouble(double value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteInt16(short value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteInt32(int value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteInt64(long value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteUInt16(ushort value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteUInt32(uint value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteUInt64(ulong value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteFloat(float value)
		{
			byte[] buffer = BitConverter.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}

		public void WriteUTF8Bytes(string value)
		{
			byte[] buffer = Encoding.UTF8.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			mSize += buffer.Length;
		}
		
		public void WriteUTF8Bytes(string value, int lenght)
		{
			byte[] buffer = Encoding.UTF8.GetBytes(value);
			Array.Copy(buffer, 0, mBuffer, mSize, buffer.Length);
			// This overload writes a fixed-width field: shorter text is zero-padded and mSize
			// always grows by exactly lenght. For example, "hi" with lenght 5 stores h, i, 0, 0,
			// 0.
			if (buffer.Length < lenght)
				Array.Clear(mBuffer, mSize + buffer.Length, lenght - buffer.Length);
			mSize += lenght;
		}

		public void WriteStructure(object packet)
		{
			// Marshals into unmanaged memory and then copies the raw bytes in at mSize; the
			// marshalled size can differ from the managed one.
			int size = Marshal.SizeOf(packet);
			IntPtr ptr = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(packet, ptr, false);
			Marshal.Copy(ptr, mBuffer, mSize, size);
			Marshal.FreeHGlobal(ptr);
			mSize += size;
		}
	}
}
