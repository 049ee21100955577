/*
 * Loads all of a resource's bytes at once through elvevioResMgr, then decodes values high byte
 * first, advancing the offset it shares with elvevioStream after each read; createInstance is the
 * only way to build one.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace ELVEVIO
{
	public class elvevioInputStream : elvevioStream
	{
		private byte[] m_pBuffer;

		public static elvevioInputStream createInstance(uint iHashValue, string pszArchivename)
		{
			elvevioInputStream elvevioInputStream = new elvevioInputStream();
			// A null array from readFile makes createInstance return null rather than an empty
			// stream, so callers must check the result.
			elvevioInputStream.m_pBuffer = elvevioResMgr.getResMgrPtr().readFile(iHashValue, pszArchivename);
			if (elvevioInputStream.m_pBuffer != null)
			{
				elvevioInputStream.m_iByteSize = (uint)elvevioInputStream.m_pBuffer.Length;
			}
			else
			{
				elvevioInputStream = null;
			}
			return elvevioInputStream;
		}

		public byte[] transferBuffer()
		{
			byte[] result = m_pBuffer;
			// The caller takes the array, and later reads here hit a null array; size() still
			// returns the old length.
			m_pBuffer = null;
			m_iOffset = 0u;
			return result;
		}

		public byte readByte()
		{
			return m_pBuffer[m_iOffset++];
		}

		public ushort readShort()
		{
			ushort num = 0;
			// High byte first, so bytes 0x12 then 0x34 give 0x1234.
			num |= (ushort)(m_pBuffer[m_iOffset++] << 8);
			return (ushort)(num | m_pBuffer[m_iOffset++]);
		}

		public uint readInt()
		{
			uint num = 0u;
			num |= (uint)m_pBuffer[m_iOffset++] << 24;
			num |= (uint)m_pBuffer[m_iOffset++] << 16;
			num |= (uint)m_pBuffer[m_iOffset++] << 8;
			return num | m_pBuffer[m_iOffset++];
		}

		public bool readBool()
		{
			byte b = m_pBuffer[m_iOffset++];
			return b != 0;
		}

		public override void skip(uint n)
		{
			m_iOffset += n;
		}

		public override void reset()
		{
			m_iOffset = 0u;
		}

		public override void seek(uint n)
		{
			m_iOffset = n;
		}

		public override int pos()
		{
			return (int)m_iOffset;
		}

		public override void close()
		{
			m_iOffset = 0u;
			m_pBuffer = null;
		}

		private elvevioInputStream()
		{
		}
	}
}
