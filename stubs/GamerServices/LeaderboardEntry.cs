// Stand-in for XNA's Gamer Services (Xbox LIVE): one gamer's row on a leaderboard.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The rating orders the board; the columns hold the values shown.
    /// </summary>
    public class LeaderboardEntry
    {
        private Gamer m_pGamer;
        private PropertyDictionary m_pColumns;

        internal LeaderboardEntry(Gamer pGamer, PropertyDictionary pColumns)
        {
            m_pGamer = pGamer;
            m_pColumns = pColumns;
        }

        public Gamer Gamer
        {
            get { return m_pGamer; }
        }

        public PropertyDictionary Columns
        {
            get { return m_pColumns; }
        }

        public long Rating { get; set; }
    }
}
