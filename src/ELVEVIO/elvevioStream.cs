/*
 * Base for byte streams: holds the read offset and byte size that subclasses update, and declares
 * the cursor operations each must provide.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ELVEVIO
{
	public abstract class elvevioStream
	{
		protected uint m_iOffset;

		protected uint m_iByteSize;

		public int size()
		{
			return (int)m_iByteSize;
		}

		public abstract void skip(uint n);

		public abstract void reset();

		public abstract void seek(uint n);

		public abstract int pos();

		public abstract void close();

		protected elvevioStream()
		{
			m_iOffset = 0u;
			m_iByteSize = 0u;
		}
	}
}
