using Box2D.XNA;

namespace Implode
{
	/// <summary>
	/// A sensor action waiting to run: itlPhysicsSensor.performTimedAction fills it, and
	/// itlPhysicsLevel.updateTimedSensorActions counts Duration down in milliseconds and then runs
	/// the sensor's action with the stored state and shapes.
	/// </summary>
	public class TimedSensorAction
	{
		private bool m_bActive;
		private int m_iDuration;
		private itlPhysicsSensor m_pSensor;
		private Fixture m_pSensorShape;
		private Fixture m_pOtherShape;
		private ContactState m_eContactState;

		public bool Active
		{
			get { return m_bActive; }
			set { m_bActive = value; }
		}

		public int Duration
		{
			get { return m_iDuration; }
			set { m_iDuration = value; }
		}

		public itlPhysicsSensor Sensor
		{
			get { return m_pSensor; }
			set { m_pSensor = value; }
		}

		public Fixture SensorShape
		{
			get { return m_pSensorShape; }
			set { m_pSensorShape = value; }
		}

		public Fixture OtherShape
		{
			get { return m_pOtherShape; }
			set { m_pOtherShape = value; }
		}

		public ContactState ContactState
		{
			get { return m_eContactState; }
			set { m_eContactState = value; }
		}
	}
}
