namespace Implode
{
    /// <summary>
    /// What the game was doing when the app was deactivated, kept so a restarted app can return
    /// there. syveTiaManager.getTombstoneState fills it: State 1 = a level in normal play (with its
    /// level type, 1-based level id and zone), 2 = editor test play, 0 = anything else (-1 in the
    /// other fields). The app records TrialMode beside it.
    /// </summary>
    public class dcTombstoneState
    {
        private int m_iState;
        private int m_iLevelType;
        private int m_iLevel;
        private int m_iZone;
        private bool m_bTrialMode;

        public int State { get { return m_iState; } }
        public int LevelType { get { return m_iLevelType; } }
        public int Level { get { return m_iLevel; } }
        public int Zone { get { return m_iZone; } }
        /// Whether the app ran as a trial when the state was taken.
        public bool TrialMode { get { return m_bTrialMode; } set { m_bTrialMode = value; } }

        public dcTombstoneState()
        {
        }

        public void setupData(int iState, int iLevelType, int iLevel, int iZone)
        {
            m_iState = iState;
            m_iLevelType = iLevelType;
            m_iLevel = iLevel;
            m_iZone = iZone;
        }
    }
}
