using System;
using Box2D.XNA;

namespace Implode
{
	/// <summary>
	/// Per-body game data attached to physics bodies as their user data: the body's name hash, its
	/// unique id in the level, and the itlPhysicsBody that loaded it (null for bodies made during
	/// play).
	/// </summary>
	public class itlPhysicsBodyData
	{
		private uint m_iName;
		private uint m_iUniqueId;
		private itlPhysicsBody m_pBody;

		public uint Name
		{
			get { return m_iName; }
		}

		public uint UniqueId
		{
			get { return m_iUniqueId; }
			set { m_iUniqueId = value; }
		}

		public itlPhysicsBody Body
		{
			get { return m_pBody; }
		}

		private itlPhysicsBodyData()
		{
		}

		/// <summary>
		/// The unique id starts at 0; the level's id is given when the body is set up.
		/// </summary>
		public static itlPhysicsBodyData createInstance(itlPhysicsBody pBody, uint iName)
		{
			itlPhysicsBodyData pData = new itlPhysicsBodyData();
			pData.m_pBody = pBody;
			pData.m_iName = iName;
			pData.m_iUniqueId = 0;
			return pData;
		}
	}
}
