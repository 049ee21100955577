// Stand-in for XNA's Gamer Services (Xbox LIVE): the signed-in gamer, with achievements and a leaderboard writer.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer signed in to Live (not a guest). Awarded achievement keys are kept in memory for the
    /// run. The state is in memory, so each Begin call completes at once and runs its callback
    /// before it returns.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        private GamerPrivileges m_pPrivileges = new GamerPrivileges();
        private LeaderboardWriter m_pLeaderboardWriter;
        private List<string> m_pAwardedKeys = new List<string>();

        internal SignedInGamer(string sGamertag)
            : base(sGamertag)
        {
            m_pLeaderboardWriter = new LeaderboardWriter(this);
        }

        public bool IsGuest
        {
            get { return false; }
        }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public GamerPrivileges Privileges
        {
            get { return m_pPrivileges; }
        }

        public LeaderboardWriter LeaderboardWriter
        {
            get { return m_pLeaderboardWriter; }
        }

        /// <summary>
        /// Keeps the key; a key already awarded is kept once.
        /// </summary>
        public IAsyncResult BeginAwardAchievement(string achievementKey, AsyncCallback callback, object asyncState)
        {
            lock (m_pAwardedKeys)
            {
                if (!m_pAwardedKeys.Contains(achievementKey))
                {
                    m_pAwardedKeys.Add(achievementKey);
                }
            }

            GamerServicesAsyncResult pResult = new GamerServicesAsyncResult(asyncState);
            pResult.complete(null, true, callback);
            return pResult;
        }

        public void EndAwardAchievement(IAsyncResult result)
        {
            ((GamerServicesAsyncResult)result).end();
        }

        /// <summary>
        /// Answers with the awarded keys, in the order they were awarded, each earned.
        /// </summary>
        public IAsyncResult BeginGetAchievements(AsyncCallback callback, object asyncState)
        {
            List<Achievement> pAchievements = new List<Achievement>();
            lock (m_pAwardedKeys)
            {
                for (int i = 0; i < m_pAwardedKeys.Count; ++i)
                {
                    pAchievements.Add(new Achievement(m_pAwardedKeys[i]));
                }
            }

            GamerServicesAsyncResult pResult = new GamerServicesAsyncResult(asyncState);
            pResult.complete(new AchievementCollection(pAchievements), true, callback);
            return pResult;
        }

        public AchievementCollection EndGetAchievements(IAsyncResult result)
        {
            return (AchievementCollection)((GamerServicesAsyncResult)result).end();
        }
    }
}
