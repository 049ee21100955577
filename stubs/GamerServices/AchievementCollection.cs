// Stand-in for XNA's Gamer Services (Xbox LIVE): the achievements read for a gamer.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A fixed list, read once by SignedInGamer.BeginGetAchievements.
    /// </summary>
    public class AchievementCollection
    {
        private List<Achievement> m_pAchievements;

        internal AchievementCollection(List<Achievement> pAchievements)
        {
            m_pAchievements = pAchievements;
        }

        public int Count
        {
            get { return m_pAchievements.Count; }
        }

        public Achievement this[int index]
        {
            get { return m_pAchievements[index]; }
        }
    }
}
