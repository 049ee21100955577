// Stand-in for XNA's Gamer Services (Xbox LIVE): names a leaderboard.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public struct LeaderboardIdentity
    {
        internal LeaderboardKey m_eKey;

        public static LeaderboardIdentity Create(LeaderboardKey key)
        {
            LeaderboardIdentity pIdentity = new LeaderboardIdentity();
            pIdentity.m_eKey = key;
            return pIdentity;
        }
    }
}
