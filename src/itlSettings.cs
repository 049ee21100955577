namespace Implode
{
    /// <summary>
    /// Physics step settings, in the manner of the Box2D testbed's Settings. PhysicsView keeps one
    /// (built with the defaults below) and copies Hz, Iterations, SingleStep and the two mouse
    /// joint values from the level's record in gamephysics.dat when a level loads.
    /// </summary>
    public class itlSettings
    {
        private float m_fHz;
        private int m_iIterations;
        private int m_iVelocityIterations;
        private int m_iPositionIterations;
        private int m_iEnableWarmStarting;
        private int m_iEnableTOI;
        private int m_iSingleStep;
        private bool m_bPause;
        private float m_fMouseJointDampening;
        private float m_fMouseJointMaxForce;

        /// Steps per second; Level.Step advances the world 1/Hz seconds per frame.
        public float Hz { get { return m_fHz; } set { m_fHz = value; } }
        public int Iterations { get { return m_iIterations; } set { m_iIterations = value; } }
        public int VelocityIterations { get { return m_iVelocityIterations; } set { m_iVelocityIterations = value; } }
        public int PositionIterations { get { return m_iPositionIterations; } set { m_iPositionIterations = value; } }
        public int EnableWarmStarting { get { return m_iEnableWarmStarting; } set { m_iEnableWarmStarting = value; } }
        public int EnableTOI { get { return m_iEnableTOI; } set { m_iEnableTOI = value; } }
        /// 1 lets one step run while paused; Level.Step sets it back to 0.
        public int SingleStep { get { return m_iSingleStep; } set { m_iSingleStep = value; } }
        public bool Pause { get { return m_bPause; } set { m_bPause = value; } }
        public float MouseJointDampening { get { return m_fMouseJointDampening; } set { m_fMouseJointDampening = value; } }
        public float MouseJointMaxForce { get { return m_fMouseJointMaxForce; } set { m_fMouseJointMaxForce = value; } }

        /// <summary>
        /// Hz 30 matches the game's 30 frames per second; 8 velocity and 3 position iterations,
        /// warm starting and TOI on, not paused.
        /// </summary>
        public itlSettings()
        {
            m_fHz = 30.0f;
            m_iIterations = 8;
            m_iVelocityIterations = 8;
            m_iPositionIterations = 3;
            m_iEnableWarmStarting = 1;
            m_iEnableTOI = 1;
            m_iSingleStep = 0;
            m_bPause = false;
            m_fMouseJointDampening = 0.7f;
            m_fMouseJointMaxForce = 1000.0f;
        }

        /// <summary>
        /// One record of gamephysics.dat, 17 bytes, read with FileIO (ints big-endian, floats in
        /// BitConverter order, i.e. little-endian):
        ///   f32 Hz, u32 Iterations, f32 MouseJointDampening, f32 MouseJointMaxForce, u8 SingleStep.
        /// The other members keep the constructor defaults.
        /// </summary>
        public static itlSettings createInstance(FileIO pFile)
        {
            itlSettings pSettings = new itlSettings();

            pSettings.m_fHz = pFile.readFloat();
            pSettings.m_iIterations = (int)pFile.readInt();
            pSettings.m_fMouseJointDampening = pFile.readFloat();
            pSettings.m_fMouseJointMaxForce = pFile.readFloat();
            pSettings.m_iSingleStep = pFile.readByte();

            return pSettings;
        }
    }
}
