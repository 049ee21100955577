// Stand-in for XNA's Gamer Services (Xbox LIVE): writes a gamer's leaderboard entries.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Keeps, in memory, one written entry per gamer and leaderboard; LeaderboardReader reads
    /// them from here. A written entry has the columns "Score" (int) and "TimeStamp" (DateTime).
    /// </summary>
    public class LeaderboardWriter
    {
        private static List<KeyValuePair<LeaderboardKey, LeaderboardEntry>> g_pWrittenEntries = new List<KeyValuePair<LeaderboardKey, LeaderboardEntry>>();

        private SignedInGamer m_pGamer;

        internal LeaderboardWriter(SignedInGamer pGamer)
        {
            m_pGamer = pGamer;
        }

        /// <summary>
        /// The gamer's kept entry on that leaderboard, made (rating 0, score 0) the first time.
        /// Values set on it are what readers see.
        /// </summary>
        public LeaderboardEntry GetLeaderboard(LeaderboardIdentity leaderboardId)
        {
            lock (g_pWrittenEntries)
            {
                for (int i = 0; i < g_pWrittenEntries.Count; ++i)
                {
                    if (g_pWrittenEntries[i].Key == leaderboardId.m_eKey && g_pWrittenEntries[i].Value.Gamer == m_pGamer)
                    {
                        return g_pWrittenEntries[i].Value;
                    }
                }

                PropertyDictionary pColumns = new PropertyDictionary();
                pColumns.addColumn("Score", 0);
                pColumns.addColumn("TimeStamp", DateTime.MinValue);
                LeaderboardEntry pEntry = new LeaderboardEntry(m_pGamer, pColumns);
                g_pWrittenEntries.Add(new KeyValuePair<LeaderboardKey, LeaderboardEntry>(leaderboardId.m_eKey, pEntry));
                return pEntry;
            }
        }

        /// <summary>
        /// The entries kept on one leaderboard, in the order they were first written.
        /// </summary>
        internal static List<LeaderboardEntry> getWrittenEntries(LeaderboardKey eKey)
        {
            List<LeaderboardEntry> pEntries = new List<LeaderboardEntry>();
            lock (g_pWrittenEntries)
            {
                for (int i = 0; i < g_pWrittenEntries.Count; ++i)
                {
                    if (g_pWrittenEntries[i].Key == eKey)
                    {
                        pEntries.Add(g_pWrittenEntries[i].Value);
                    }
                }
            }
            return pEntries;
        }
    }
}
