// Part of the engine stand-in (UnityEngine): one finger on the touch screen and its phase.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>
    /// Unlike Unity's Touch, this struct has no type, radius, radiusVariance, altitudeAngle,
    /// azimuthAngle or maximumPossiblePressure members.
    /// </summary>
    public struct Touch
    {
        private int m_FingerId;
        private Vector2 m_Position;
        private Vector2 m_RawPosition;
        private Vector2 m_PositionDelta;
        private float m_TimeDelta;
        private int m_TapCount;
        private TouchPhase m_Phase;
        private float m_Pressure;

        public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
        public Vector2 rawPosition { get { return m_RawPosition; } set { m_RawPosition = value; } }
        public Vector2 deltaPosition { get { return m_PositionDelta; } set { m_PositionDelta = value; } }
        public float deltaTime { get { return m_TimeDelta; } set { m_TimeDelta = value; } }
        public int tapCount { get { return m_TapCount; } set { m_TapCount = value; } }
        public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
        public float pressure { get { return m_Pressure; } set { m_Pressure = value; } }
    }
}
