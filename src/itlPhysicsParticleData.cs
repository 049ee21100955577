/*
 * Pairs an emitted particle's Box2D body with the generator's millisecond clock value at which it
 * was emitted or last recycled.
 */
using Box2D.XNA;

namespace Implode
{
	public struct itlPhysicsParticleData
	{
		private int m_iTime;
		private Body m_pBody;

		public int Time
		{
			get
			{
				return m_iTime;
			}

			set
			{
				m_iTime = value;
			}
		}

		public Body Body
		{
			get
			{
				return m_pBody;
			}
		}

		public itlPhysicsParticleData(int iTime, Body pBody)
		{
			m_iTime = iTime;
			m_pBody = pBody;
		}
	}
}
